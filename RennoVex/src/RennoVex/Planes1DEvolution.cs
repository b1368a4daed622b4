/*
 * Holds the flags, the six integrated cut-plane quantities and the ordered plane annotations for
 * one PlanesGenerator. ComputePlaneAnnotations rebuilds the annotations by asking PostProcess to
 * integrate stress on each generated plane and, optionally, on the reference plane. It then places
 * the reference result among the others by distance. The copy constructor clones the quantities
 * and rebinds copied annotations to a new generator's planes by ID. Private helpers map a quantity
 * to a plane direction, an annotation value, a scaled displacement read from PostProcess settings
 * and a fixed offset. One helper draws a point or a line strip through Module1's gl calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace RennoVex
{
    public class Planes1DEvolution
    {
        /// <summary>
        /// Supplies stress integration, the background-colour flag and the 1D evolution scale and
        /// displacement settings. It is used without a null check.
        /// </summary>
        PostProcess postProcess;
        /// <summary>
        /// Source of the generated planes and the reference plane. When null,
        /// ComputePlaneAnnotations leaves the annotations untouched and still returns true.
        /// </summary>
        PlanesGenerator planesGenerator;
        /// <summary>
        /// Ordered annotation results. ComputePlaneAnnotations replaces the whole list rather than
        /// editing it in place.
        /// </summary>
        List<PlaneAnnotation> planeAnnotations;
        private bool isShown;
        private bool isEnabled;
        private bool wasChanged;
        private bool includeReferencePlane;
        /// <summary>
        /// After the default constructor this holds six entries in a fixed order, one per
        /// IntegratedQuantitiesOnCutPlane value set up in setupQuantites.
        /// </summary>
        private List<IntegratedQuantityOnCutPlane> quantities;

        public bool IsShown
        {
            // MarshalAs U1 makes the bool cross interop as a single byte. The same attribute pair
            // is used on all four flag properties.
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                return isShown;
            }
            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                isShown = value;
            }
        }

        public bool IsEnabled
        {
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                return isEnabled;
            }
            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                isEnabled = value;
            }
        }

        public bool WasChanged
        {
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                return wasChanged;
            }
            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                wasChanged = value;
            }
        }

        public bool IncludeReferencePlane
        {
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                return includeReferencePlane;
            }
            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                includeReferencePlane = value;
            }
        }

        public List<IntegratedQuantityOnCutPlane> Quantities
        {
            get
            {
                return quantities;
            }
            // Stores the caller's list itself without copying, so later edits to that list show up
            // here.
            set
            {
                quantities = value;
            }
        }

        public List<PlaneAnnotation> PlaneAnnotations
        {
            // Returns the live list. After ComputePlaneAnnotations runs, a reference obtained
            // earlier still points at the old list.
            get
            {
                return planeAnnotations;
            }
        }

        /// <summary>
        /// Copy constructor. It takes flags and quantities from evolution, but the generator and
        /// PostProcess passed in, so the copy works against new planes. A null evolution throws
        /// NullReferenceException when its fields are read.
        /// </summary>
        public Planes1DEvolution(Planes1DEvolution evolution, PlanesGenerator generator, PostProcess postProces)
        {
            planesGenerator = generator;
            postProcess = postProces;
            isShown = evolution.isShown;
            isEnabled = evolution.isEnabled;
            wasChanged = evolution.wasChanged;
            includeReferencePlane = evolution.includeReferencePlane;
            // Each quantity is rebuilt through its copy constructor, so the two instances do not
            // share quantity objects in this list.
            quantities = new List<IntegratedQuantityOnCutPlane>();
            foreach (IntegratedQuantityOnCutPlane current in evolution.quantities)
                quantities.Add(new IntegratedQuantityOnCutPlane(current));
            planeAnnotations = new List<PlaneAnnotation>();
            // Each annotation is rebound to the plane with the same ID in the new generator. The
            // source annotation's own plane object is not kept.
            foreach (PlaneAnnotation current2 in evolution.planeAnnotations)
            {
                PlaneDefinition planeDefinition = null;
                // Linear search where the first match wins, so with duplicate IDs the annotation
                // binds to the earliest generated plane.
                List<PlaneDefinition>.Enumerator enumerator2 = generator.GeneratedPlanes.GetEnumerator();
                while (enumerator2.MoveNext())
                {
                    PlaneDefinition current3 = enumerator2.Current;
                    if (current3.ID == current2.Plane.ID)
                    {
                        planeDefinition = current3;
                        break;
                    }
                }
                // The reference plane is tried only when no generated plane matched the ID.
                if (planeDefinition == null && generator.ReferencePlane.ID == current2.Plane.ID)
                    planeDefinition = generator.ReferencePlane;
                // Annotations whose plane ID exists in neither place are dropped, so the copy can
                // hold fewer annotations than the source.
                if (planeDefinition != null)
                    planeAnnotations.Add(new PlaneAnnotation(current2, planeDefinition));
            }
            // GC.KeepAlive keeps this instance reachable up to this point. The same call ends the
            // other methods here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fresh state: hidden, disabled, unchanged, no annotations, reference plane included, and
        /// the six default quantities.
        /// </summary>
        public Planes1DEvolution(PlanesGenerator planesGenerator, PostProcess postProcess)
        {
            this.planesGenerator = planesGenerator;
            this.postProcess = postProcess;
            planeAnnotations = new List<PlaneAnnotation>();
            isShown = false;
            isEnabled = false;
            wasChanged = false;
            includeReferencePlane = true;
            setupQuantites();
        }

        [return:MarshalAs(UnmanagedType.U1)]
        public bool ComputePlaneAnnotations()
        {
            List<PlaneAnnotation> list;
            PlaneAnnotation planeAnnotation = null;
            PlaneAnnotation planeAnnotation2 = null;
            if (planesGenerator != null)
            {
                // Results build up in a fresh list so that an early false return discards partial
                // work instead of exposing it.
                list = new List<PlaneAnnotation>();
                // Generated planes are integrated only when the generator is both enabled and
                // valid. In that case their results sit in the list in generator order, so list
                // index i matches GeneratedPlanes[i].
                if (planesGenerator.IsEnabled && planesGenerator.IsValid)
                {
                    List<PlaneDefinition>.Enumerator enumerator = planesGenerator.GeneratedPlanes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        PlaneDefinition current = enumerator.Current;
                        // The slot is reset before each call so a result from the previous plane
                        // is never passed in by ref.
                        planeAnnotation2 = null;
                        if (!postProcess.IntegrateStressOnCutPlane(current, ref planeAnnotation2))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        list.Add(planeAnnotation2);
                    }
                }
                // When this flag is false the reference plane is neither integrated nor inserted.
                if (includeReferencePlane)
                {
                    planeAnnotation = null;
                    if (!postProcess.IntegrateStressOnCutPlane(planesGenerator.ReferencePlane, ref planeAnnotation))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    // Placement needs at least two generated planes because the spacing is taken
                    // from planes 0 and 1. The repeated enabled and valid test guarantees the list
                    // indices still match the generated planes.
                    if (planesGenerator.IsEnabled && planesGenerator.IsValid && planesGenerator.GeneratedPlanes.Count >= 2)
                    {
                        // The distance between the first two planes serves as the spacing test for
                        // every pair below.
                        double distanceBetweenPlanes = PlaneDefinition.GetDistanceBetweenPlanes(planesGenerator.GeneratedPlanes[0], planesGenerator.GeneratedPlanes[1]);
                        PlaneDefinition referencePlane = planesGenerator.ReferencePlane;
                        bool inserted = false;

                        // Finds the first adjacent pair where both planes are strictly closer to
                        // the reference than that spacing. For example, with spacing 10 and
                        // distances of 5 and 5 for planes 1 and 2, the reference result goes in at
                        // index 2, between them.
                        for (int i = 0; i < planesGenerator.GeneratedPlanes.Count - 1; i++)
                        {
                            PlaneDefinition planeDefinition = planesGenerator.GeneratedPlanes[i];
                            PlaneDefinition planeDefinition2 = planesGenerator.GeneratedPlanes[i + 1];
                            double distanceBetweenPlanes2 = PlaneDefinition.GetDistanceBetweenPlanes(planeDefinition, referencePlane);
                            double distanceBetweenPlanes3 = PlaneDefinition.GetDistanceBetweenPlanes(planeDefinition2, referencePlane);
                            if (distanceBetweenPlanes2 < distanceBetweenPlanes && distanceBetweenPlanes3 < distanceBetweenPlanes)
                            {
                                // Because list index matches plane index, inserting at i + 1 puts
                                // the reference result right after plane i.
                                list.Insert(i + 1, planeAnnotation);
                                inserted = true;
                                break;
                            }
                        }

                        // No pair brackets the reference, so it goes to whichever end plane is
                        // nearer.
                        if (!inserted)
                        {
                            PlaneDefinition planeDefinition3 = planesGenerator.GeneratedPlanes[0];
                            int index2 = planesGenerator.GeneratedPlanes.Count - 1;
                            PlaneDefinition planeDefinition4 = planesGenerator.GeneratedPlanes[index2];
                            double distanceBetweenPlanes4 = PlaneDefinition.GetDistanceBetweenPlanes(planeDefinition3, referencePlane);
                            double distanceBetweenPlanes5 = PlaneDefinition.GetDistanceBetweenPlanes(planeDefinition4, referencePlane);
                            // Distances of 3 to the first plane and 30 to the last put the
                            // reference result at the front. A tie goes to the end.
                            if (distanceBetweenPlanes4 < distanceBetweenPlanes5)
                            {
                                list.Insert(0, planeAnnotation);
                            }
                            else
                            {
                                list.Add(planeAnnotation);
                            }
                        }
                    }
                    else
                    {
                        // With fewer than two usable generated planes there is no ordering to
                        // keep, so the reference result is simply appended.
                        list.Add(planeAnnotation);
                    }
                }

                // The result is swapped in only after every integration has succeeded.
                planeAnnotations = list;
            }
            return true;
        }

        private void setupQuantites()
        {
            // Replaces quantities with a new list, discarding any previous one.
            List<IntegratedQuantityOnCutPlane> list = new List<IntegratedQuantityOnCutPlane>();
            quantities = list;
            // Each entry pairs one quantity with three double components. The order is
            // NormalForce, ShearForceY, ShearForceZ, MomentX, MomentY, MomentZ.
            list.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.NormalForce, 0.0, 0.30196078431372547, 0.34509803921568627));
            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.ShearForceY, 0.0, 0.5411764705882353, 0.42745098039215684));
            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.ShearForceZ, 0.3411764705882353, 0.8588235294117647, 0.0));
            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.MomentX, 0.8980392156862745, 0.7294117647058823, 0.0));
            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.MomentY, 0.9921568627450981, 0.3254901960784314, 0.0));
            quantities.Add(new IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane.MomentZ, 0.7607843137254902, 0.0, 0.0));
            GC.KeepAlive(this);
        }

        private void computeDisplacementDirection_Old(int orderNumber, int totalNumber, int majorAxis, out double x_dir, out double y_dir, out double z_dir)
        {
            double x;
            double y;
            // Spreads orderNumber over a half turn. For example, orderNumber 1 and totalNumber 2
            // give angle π/2, so sine is 1 and cosine is about 0. A totalNumber of 0 gives an
            // infinite or NaN angle and NaN components rather than an exception.
            double angle = orderNumber * Math.PI / totalNumber;
            y = Math.Sin(angle);
            x = Math.Cos(angle);
            x_dir = 0.0;
            y_dir = 0.0;
            z_dir = 0.0;
            // The sine goes to x (or to y when majorAxis is -1), and the cosine goes to z or y.
            // The axis unused by majorAxis stays 0.
            if (majorAxis != -1)
            {
                if (majorAxis != 0)
                {
                    if (majorAxis != 1)
                    {
                        // Only -1, 0 and 1 are accepted for majorAxis.
                        throw new ArgumentOutOfRangeException("majorAxis");
                    }
                    x_dir = y;
                    y_dir = x;
                }
                else
                {
                    x_dir = y;
                    z_dir = x;
                }
            }
            else
            {
                y_dir = y;
                z_dir = x;
            }
        }

        private void computeDisplacementDirection(IntegratedQuantitiesOnCutPlane quantity, PlaneDefinition plane, out double x_dir, out double y_dir, out double z_dir)
        {
            // NormalForce, ShearForceY and MomentX follow the plane's tangent vector. ShearForceZ
            // and MomentY follow its up vector. MomentZ uses the tangent reversed.
            switch (quantity)
            {
                case IntegratedQuantitiesOnCutPlane.NormalForce:
                case IntegratedQuantitiesOnCutPlane.ShearForceY:
                case IntegratedQuantitiesOnCutPlane.MomentX:
                    plane.GetTangentVector(out x_dir, out y_dir, out z_dir);
                    break;
                case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                case IntegratedQuantitiesOnCutPlane.MomentY:
                    plane.GetUpVector(out x_dir, out y_dir, out z_dir);
                    break;
                case IntegratedQuantitiesOnCutPlane.MomentZ:
                    plane.GetTangentVector(out x_dir, out y_dir, out z_dir);
                    x_dir = -x_dir;
                    y_dir = -y_dir;
                    z_dir = -z_dir;
                    break;
                default:
                    // An unlisted quantity yields the zero vector instead of throwing.
                    z_dir = 0.0;
                    y_dir = 0.0;
                    x_dir = 0.0;
                    break;
            }
            GC.KeepAlive(this);
        }

        private unsafe void intersperseCentroidsWithLine(int num_of_coords, CoordinateValue* x_coords, CoordinateValue* y_coords, CoordinateValue* z_coords)
        {
            // Fewer than one coordinate draws nothing and changes no state.
            if (num_of_coords >= 1)
            {
                // The matrix mode set here stays in effect after the method returns.
                Module1.glMatrixMode(5888U);
                // Each of the two capabilities is switched off only if it was on, and the saved
                // status decides whether it is switched back on at the end.
                byte cull_face_status = Module1.glIsEnabled(2884U);
                if (cull_face_status != 0)
                {
                    Module1.glDisable(2884U);
                }

                byte lighting_status = Module1.glIsEnabled(2896U);
                if (lighting_status != 0)
                {
                    Module1.glDisable(2896U);
                }

                // The drawing colour is white when PostProcess inverts the background, otherwise
                // black.
                if (postProcess.InvertBackgroundColor)
                    Module1.glColor3f(1f, 1f, 1f);
                else
                    Module1.glColor3f(0f, 0f, 0f);
                // A single coordinate is drawn as one vertex in a glBegin(0U) block. Two or more
                // are drawn as consecutive vertices in a glBegin(3U) block.
                if (num_of_coords == 1)
                {
                    Module1.glBegin(0U);
                    // Module1.pnq is called with index 1 here, the same first index the loop below
                    // uses.
                    Module1.glVertex3d(*Module1.pnq(x_coords, 1), *Module1.pnq(y_coords, 1), *Module1.pnq(z_coords, 1));
                    Module1.glEnd();
                }
                else
                {
                    Module1.glBegin(3U);
                    int i = 1;
                    // Visits indices 1 through num_of_coords inclusive, so n coordinates produce n
                    // vertices.
                    if (1 <= num_of_coords)
                    {
                        do
                        {
                            Module1.glVertex3d(*Module1.pnq(x_coords, i), *Module1.pnq(y_coords, i), *Module1.pnq(z_coords, i));
                            i++;
                        }
                        while (i <= num_of_coords);
                    }
                    Module1.glEnd();
                }
                if (cull_face_status != 0)
                {
                    Module1.glEnable(2884U);
                }
                if (lighting_status != 0)
                {
                    Module1.glEnable(2896U);
                }
                GC.KeepAlive(this);
            }
        }

        private double getValueAccordingToQuantity(IntegratedQuantitiesOnCutPlane quantity, PlaneAnnotation annotation)
        {
            // Returns the annotation field that matches the quantity. Any value outside the six
            // throws ArgumentOutOfRangeException.
            switch (quantity)
            {
                case IntegratedQuantitiesOnCutPlane.NormalForce:
                    {
                        double normalForce = annotation.NormalForce;
                        GC.KeepAlive(this);
                        return normalForce;
                    }
                case IntegratedQuantitiesOnCutPlane.ShearForceY:
                    {
                        double shearForceY = annotation.ShearForceY;
                        GC.KeepAlive(this);
                        return shearForceY;
                    }
                case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                    {
                        double shearForceZ = annotation.ShearForceZ;
                        GC.KeepAlive(this);
                        return shearForceZ;
                    }
                case IntegratedQuantitiesOnCutPlane.MomentX:
                    {
                        double momentX = annotation.MomentX;
                        GC.KeepAlive(this);
                        return momentX;
                    }
                case IntegratedQuantitiesOnCutPlane.MomentY:
                    {
                        double momentY = annotation.MomentY;
                        GC.KeepAlive(this);
                        return momentY;
                    }
                case IntegratedQuantitiesOnCutPlane.MomentZ:
                    {
                        double momentZ = annotation.MomentZ;
                        GC.KeepAlive(this);
                        return momentZ;
                    }
            }
            throw new ArgumentOutOfRangeException("quantity");
        }

        private double getRelativeDisplacementAccordingToQuantity(IntegratedQuantitiesOnCutPlane quantity)
        {
            double result;
            // Fixed mode reads the Evolutions1DFixedDisplacement_* settings. The else branch reads
            // the Evolutions1DDisplacement_* ones, with the same pairing per quantity.
            if (postProcess.Evolution1DIsFixedDisplacement)
            {
                switch (quantity)
                {
                    case IntegratedQuantitiesOnCutPlane.NormalForce:
                        // Normal and shear forces check SameEvolution1DDisplacementForForces, and
                        // the three moments check SameEvolution1DDisplacementForMoments. For
                        // example, with fixed mode on, the shared flag set, Scale_Vy of 2 and a
                        // shared forces displacement of 0.5, ShearForceY gives 1.0.
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            result = postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DFixedDisplacement_Forces;
                        else
                            result = postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DFixedDisplacement_Nx;
                        break;

                    case IntegratedQuantitiesOnCutPlane.ShearForceY:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            result = postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DFixedDisplacement_Forces;
                        else
                            result = postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DFixedDisplacement_Vy;
                        break;

                    case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            result = postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DFixedDisplacement_Forces;
                        else
                            result = postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DFixedDisplacement_Vz;
                        break;

                    case IntegratedQuantitiesOnCutPlane.MomentX:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            result = postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DFixedDisplacement_Moments;
                        else
                            result = postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DFixedDisplacement_Mx;
                        break;

                    case IntegratedQuantitiesOnCutPlane.MomentY:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            result = postProcess.Evolutions1DScale_My * postProcess.Evolutions1DFixedDisplacement_Moments;
                        else
                            result = postProcess.Evolutions1DScale_My * postProcess.Evolutions1DFixedDisplacement_My;
                        break;

                    case IntegratedQuantitiesOnCutPlane.MomentZ:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            result = postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DFixedDisplacement_Moments;
                        else
                            result = postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DFixedDisplacement_Mz;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("quantity");
                }
            }
            else
            {
                switch (quantity)
                {
                    case IntegratedQuantitiesOnCutPlane.NormalForce:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            result = postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DDisplacement_Forces;
                        else
                            result = postProcess.Evolutions1DScale_Nx * postProcess.Evolutions1DDisplacement_Nx;
                        break;

                    case IntegratedQuantitiesOnCutPlane.ShearForceY:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            result = postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DDisplacement_Forces;
                        else
                            result = postProcess.Evolutions1DScale_Vy * postProcess.Evolutions1DDisplacement_Vy;
                        break;

                    case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                        if (postProcess.SameEvolution1DDisplacementForForces)
                            result = postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DDisplacement_Forces;
                        else
                            result = postProcess.Evolutions1DScale_Vz * postProcess.Evolutions1DDisplacement_Vz;
                        break;

                    case IntegratedQuantitiesOnCutPlane.MomentX:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            result = postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DDisplacement_Moments;
                        else
                            result = postProcess.Evolutions1DScale_Mx * postProcess.Evolutions1DDisplacement_Mx;
                        break;

                    case IntegratedQuantitiesOnCutPlane.MomentY:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            result = postProcess.Evolutions1DScale_My * postProcess.Evolutions1DDisplacement_Moments;
                        else
                            result = postProcess.Evolutions1DScale_My * postProcess.Evolutions1DDisplacement_My;
                        break;

                    case IntegratedQuantitiesOnCutPlane.MomentZ:
                        if (postProcess.SameEvolution1DDisplacementForMoments)
                            result = postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DDisplacement_Moments;
                        else
                            result = postProcess.Evolutions1DScale_Mz * postProcess.Evolutions1DDisplacement_Mz;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("quantity");
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        private double getAntiAliasingOffset(IntegratedQuantitiesOnCutPlane quantity)
        {
            // Each quantity gets a fixed offset: NormalForce 4, ShearForceY 3, ShearForceZ and
            // MomentX 2, MomentY and MomentZ 1. Any other value throws.
            switch (quantity)
            {
                case IntegratedQuantitiesOnCutPlane.NormalForce:
                    return 4.0;
                case IntegratedQuantitiesOnCutPlane.ShearForceY:
                    return 3.0;
                case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                case IntegratedQuantitiesOnCutPlane.MomentX:
                    return 2.0;
                case IntegratedQuantitiesOnCutPlane.MomentY:
                case IntegratedQuantitiesOnCutPlane.MomentZ:
                    return 1.0;
            }
            throw new ArgumentNullException();
        }
    }
}

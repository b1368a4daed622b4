/*
 * Supplies default values, per-dimension lists of selection subjects and validation rules for
 * AmSelection objects, plus a predicate that decides whether a project entity may be assigned to
 * the current selection. The predicate reads ActiveState.Selection and validateIsUsed reads
 * ActiveState.ValidatedObject, so each needs an AmSelection there before it runs. Rejected
 * assignments are reported through MessageLoggingCenter, while validateIsUsed reports through
 * Validator.BuildMessages with the severity its rule record passes in.
 */
using AtenaStudio.Common.Validation;
using System;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public static class AmSelectionConstants
    {
        public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>
                                                                            {
                                                                                { "Distance", 0.01 },
                                                                                { "DistanceUnit", "cm" },
                                                                                { "ActivateUserDefined", false }
                                                                            };

        /// <summary>
        /// 2D and axisymmetric spaces share the three lower-dimensional subjects; the 3D list
        /// repeats them and adds PlanarSurface and Hexahedron.
        /// </summary>
        public static readonly AmSelectionSubject[] SelectionSubjects_2d_Axisymmetric = {
                                                                                        AmSelectionSubject.Point,
                                                                                        AmSelectionSubject.Line,
                                                                                        AmSelectionSubject.Quad,
                                                                                      };
        public static readonly AmSelectionSubject[] SelectionSubjects_3d = {
                                                                                        AmSelectionSubject.Point,
                                                                                        AmSelectionSubject.Line,
                                                                                        AmSelectionSubject.Quad,
                                                                                        AmSelectionSubject.PlanarSurface,
                                                                                        AmSelectionSubject.Hexahedron
                                                                                      };

        /// <summary>
        /// Distance gets an Error interval from 0 to 10 and a narrower Warning interval from 0 to
        /// 1, both built with the same pair of end flags. A value of 5 therefore lies inside the
        /// Error interval but outside the Warning one.
        /// </summary>
        public static RulesCollection CommonRules = new RulesCollection {
                    
                    { "IsUsed", new HashSet<RuleRecord>
                        {
                            Rule.Record(ErrorType.Error, Rule.MethodCall(validateIsUsed)) 
                        }
                    },
                    
                    { "Distance", new HashSet<RuleRecord>
                        {
                            Rule.Record(ErrorType.Error, Rule<double>.Interval(new Interval<double>(0, 10, true, false))),
                            Rule.Record(ErrorType.Warning, Rule<double>.Interval(new Interval<double>(0, 1, true, false)))
                        }
                    }
                };

        /// <summary>
        /// Returns the shared static arrays themselves, so a caller that changes an element changes
        /// it for every later caller. Any SpaceType other than the three listed throws
        /// NotImplementedException.
        /// </summary>
        public static AmSelectionSubject[] GetAvailableSelectionSubjects(SpaceType spaceType)
        {
            switch (spaceType)
            {
                // 3D spaces receive the full SelectionSubjects_3d list.
                case SpaceType.Atena3D:
                    return SelectionSubjects_3d;
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    return SelectionSubjects_2d_Axisymmetric;
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each read of the property builds a new lambda. The lambda checks the candidate entity
        /// against the SelectionSubject of the selection currently in ActiveState.Selection, not
        /// against any selection captured when the lambda was built.
        /// </summary>
        public static Predicate<IProjectEntity> GeometryAssignPredicate
        {
            get
            {
                return e =>
                           {
                               // An entity that is not a GmObject is rejected before any subject
                               // check. The error message reads selection.Id, so
                               // ActiveState.Selection must already hold an AmSelection even on
                               // this path.
                               var geometryObject = e as GmObject;
                               var selection = ActiveState.Selection as AmSelection;

                               if (geometryObject == null)
                               {
                                   string mes = string.Format("Selection Id = {0} can be assigned only to a geometry object.", selection.Id);
                                   MessageLoggingCenter.Instance.ErrorMessage(mes);
                                   return false;
                               }

                               // Each subject branch below follows the same pattern: on a mismatch
                               // it logs a message naming the selection Id and the required kind
                               // and returns false; on a match it returns true at once.
                               if (selection.SelectionSubject == AmSelectionSubject.Point)
                               {
                                   if (geometryObject as GmPoint == null)
                                   {
                                       string mes = string.Format("Selection Id = {0} can be assigned only to a point", selection.Id);
                                       MessageLoggingCenter.Instance.ErrorMessage(mes);
                                       return false;
                                   }

                                   return true;
                               }


                               if (selection.SelectionSubject == AmSelectionSubject.Line)
                               {
                                   // Only GmLineCurve instances pass this check; any other
                                   // GmObject is rejected for a Line selection.
                                   if (!(geometryObject is GmLineCurve))
                                   {
                                       string mes = string.Format("Selection Id = {0} can be assigned only to a line segment", selection.Id);
                                       MessageLoggingCenter.Instance.ErrorMessage(mes);
                                       return false;
                                   }

                                   return true;
                               }


                               if (selection.SelectionSubject == AmSelectionSubject.Quad)
                               {
                                   var surface = geometryObject as GmSurface;

                                   // The null check short-circuits, so CcSurface.IsQuad is read
                                   // only when the object really is a GmSurface.
                                   if (surface == null || !surface.CcSurface.IsQuad)
                                   {
                                       string mes = string.Format("Selection Id = {0} can be assigned only to a quad surface", selection.Id);
                                       MessageLoggingCenter.Instance.ErrorMessage(mes);
                                       return false;
                                   }

                                   return true;
                               }


                               if (selection.SelectionSubject == AmSelectionSubject.PlanarSurface)
                               {
                                   var surface = geometryObject as GmSurface;

                                   // Planarity is read from the GmSurface itself, whereas the quad
                                   // test above goes through its CcSurface.
                                   if (surface == null || !surface.IsPlanar)
                                   {
                                       string mes = string.Format("Selection Id = {0} can be assigned only to a planar surface", selection.Id);
                                       MessageLoggingCenter.Instance.ErrorMessage(mes);
                                       return false;
                                   }

                                   return true;
                               }


                               if (selection.SelectionSubject == AmSelectionSubject.Hexahedron)
                               {
                                   var solid = geometryObject as GmSolid;

                                   // A Hexahedron selection needs a GmSolid whose CcSolid reports
                                   // IsHexa; a non-solid short-circuits before CcSolid is read.
                                   if (solid == null || !solid.CcSolid.IsHexa)
                                   {
                                       string mes = string.Format("Selection Id = {0} can be assigned only to a hexahedron solid", selection.Id);
                                       MessageLoggingCenter.Instance.ErrorMessage(mes);
                                       return false;
                                   }

                                   return true;
                               }

                               // A subject that none of the branches above handles accepts any
                               // GmObject.
                               return true;
                           };
            }
        }

        /// <summary>
        /// Ignores param and checks the IsUsed flag of the AmSelection under validation. It clears
        /// the validator's messages first, so a passing check leaves none behind.
        /// </summary>
        private static bool validateIsUsed(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var selection = ActiveState.ValidatedObject as AmSelection;

            if (selection.IsUsed)
            {
                return true;
            }

            // The errorType from the calling rule record, which is Error in CommonRules, sets the
            // severity of this message.
            Validator.BuildMessages(errorType, string.Format("Selection {0} must be assigned to geometry.", selection.Id));
            
            return false;
        }
    }
}

/*
 * Turns a ConditionType value chosen at run time into a new condition object by constructing the
 * matching Am* class and passing the subject straight to its constructor. Each call builds a fresh
 * instance; nothing is cached or shared between calls. Adding a condition kind needs both its
 * class and a case in this switch, or creation of that kind falls through to the default.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data
{
    /// <summary>
    /// Maps each ConditionType to its matching condition class, so callers can build a condition
    /// from a kind chosen at run time.
    /// </summary>
    public static class AmConditionHelper
    {
        /// <summary>
        /// Returns a new condition bound to the given subject. Any ConditionType without a case
        /// here yields null, so callers must check the result before using it.
        /// </summary>
        public static AmCondition CreateCondition(ConditionType type, ConditionSubject subject)
        {
            // Each case returns at once, so there is no fall-through and the order of the cases
            // does not change the result. For example, CreateCondition(ConditionType.Weight, s)
            // reaches the Weight case and returns new AmWeight(s), typed as the base AmCondition.
            switch (type)
            {
                case ConditionType.Constraint:
                    return new AmConstraint(subject);

                // RotationConstraint has its own class rather than a variant of AmConstraint, so
                // the two kinds are never mixed up by the type of the object returned.
                case ConditionType.RotationConstraint:
                    return new AmRotationConstraint(subject);

                case ConditionType.Displacement:
                    return new AmDisplacement(subject);

                case ConditionType.Rotation:
                    return new AmRotation(subject);

                case ConditionType.LoadForce:
                    return new AmLoadForce(subject);

                // LoadForceUniversally is not folded into AmLoadForce; a caller that tests the
                // returned type can tell the two apart.
                case ConditionType.LoadForceUniversally:
                    return new AmLoadForceUniversally(subject);

                case ConditionType.LoadMoment:
                    return new AmLoadMoment(subject);

                case ConditionType.Weight:
                    return new AmWeight(subject);

                case ConditionType.FixedContact:
                    return new AmFixedContact(subject);

                case ConditionType.Fixed1dBeamToSolid:
                    return new AmFixed1dBeamToSolid(subject);

                case ConditionType.Fixed2dShellToSolid:
                    return new AmFixed2dShellToSolid(subject);

                case ConditionType.Temperature:
                    return new AmTemperature(subject);

                case ConditionType.Humidity:
                    return new AmHumidity(subject);

                // The Initial* kinds map to separate classes from their plain counterparts, so
                // Temperature and InitialTemperature produce different object types.
                case ConditionType.InitialTemperature:
                    return new AmInitialTemperature(subject);

                case ConditionType.InitialHumidity:
                    return new AmInitialHumidity(subject);

                case ConditionType.InitialGapLoad:
                    return new AmInitialGapLoad(subject);

                case ConditionType.InitialStrain:
                    return new AmInitialStrain(subject);

                case ConditionType.PrestressingByStrain:
                    return new AmPrestressingByStrain(subject);

                case ConditionType.InitialStress:
                    return new AmInitialStress(subject);

                case ConditionType.Chlorides:
                    return new AmChlorides(subject);

                case ConditionType.Carbonation:
                    return new AmCarbonation(subject);

                case ConditionType.ASR:
                    return new AmASR(subject);

                case ConditionType.Prestressing:
                    return new AmPrestressing(subject);

                // NATM forces and moments are split into two classes, matching the separate
                // LoadForce and LoadMoment cases above.
                case ConditionType.ForcesForNATM:
                    return new AmForcesForNATM(subject);

                case ConditionType.MomentsForNATM:
                    return new AmMomentsForNATM(subject);

                case ConditionType.LumpedMass:
                    return new AmLumpedMass(subject);

                case ConditionType.Acceleration:
                    return new AmAcceleration(subject);

                case ConditionType.MassAcceleration:
                    return new AmMassAcceleration(subject);

                case ConditionType.Velocity:
                    return new AmVelocity(subject);

                case ConditionType.InitialAcceleration:
                    return new AmInitialAcceleration(subject);

                case ConditionType.InitialVelocity:
                    return new AmInitialVelocity(subject);



                #region Press-Diffusion and air fields

                // These cases cover the temperature and humidity fields; each kind still gets its
                // own class, with no shared fallback.
                case ConditionType.DirichletTemperature:
                    // Dirichlet and Neumann variants of the same field each get a distinct class,
                    // so four cases cover temperature and humidity under both kinds.
                    return new AmDirichletTemperature(subject);

                case ConditionType.DirichletHumidity:
                    return new AmDirichletHumidity(subject);

                case ConditionType.NeumannTemperature:
                    return new AmNeumannTemperature(subject);

                case ConditionType.NeumannHumidity:
                    return new AmNeumannHumidity(subject);

                case ConditionType.MoistureTemperatureBoundary:
                    return new AmMoistureTemperatureBoundary(subject);

                case ConditionType.FireBoundary:
                    return new AmFireBoundary(subject);

                case ConditionType.InternalTemperatureSource:
                    return new AmInternalTemperatureSource(subject);

                #endregion

                // The region markers above only group lines in the editor; these cases sit in the
                // same switch and behave like every other case.
                case ConditionType.ShellSolidContact:
                    return new AmShellSolidContact(subject);

                case ConditionType.GlobalShellNodes:
                    return new AmGlobalShellNodes(subject);
                // ImportTemperature is a separate kind from Temperature, InitialTemperature and
                // DirichletTemperature, and each of these four builds a different class.
                case ConditionType.ImportTemperature:
                    return new AmImportTemperature(subject);

                // A ConditionType added to the enum but not listed here reaches this branch and
                // returns null rather than throwing.
                default:
                    // The caller gets no hint of which type was missing, so a null result should
                    // be traced back to the ConditionType value that was passed in.
                    return null;
            }
        }
    }
}

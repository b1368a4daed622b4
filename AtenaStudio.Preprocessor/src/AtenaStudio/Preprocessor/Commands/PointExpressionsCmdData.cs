/*
 * Holds a 3D point given as command input. Each axis is a ValueOrExpressionCmdData: either a plain
 * number or an expression, together with a lock flag. The class can also keep a link to an
 * existing GmPoint. It is filled from coordinates (SetLocation), from a GmPoint (SetGmPoint or its
 * constructor), or reset to unset or zero. SetLocation and the reset methods drop the GmPoint
 * link, while SetGmPoint keeps it only for a point with a positive Id. TryFindOrCreateGmPoint
 * prefers the linked point and otherwise builds a new GmPoint from the three axes through the
 * explicit conversion to LocationValuesOrExpressions. SaveLocks captures the per-axis locks and
 * RestoreLocks writes them back.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.GlobalParameters;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    public class PointExpressionsCmdData
    {
        /// <summary>
        /// Sentinel result that marks an axis as unset. IsUnset compares against it, and SetGmPoint
        /// writes it into Value for every axis that carries an expression.
        /// </summary>
        private const double UnsetValue = -1.23432101234321e+308;

        /// <summary>
        /// Passes the three underlying ValueOrExpression objects, in X, Y, Z order, into a
        /// LocationValuesOrExpressions. TryFindOrCreateGmPoint relies on this conversion to
        /// construct a new GmPoint.
        /// </summary>
        public static explicit operator LocationValuesOrExpressions(PointExpressionsCmdData point)
        {
            return new LocationValuesOrExpressions(point.ValueOrExpressionX.ValueOrExpression,
                                                   point.ValueOrExpressionY.ValueOrExpression,
                                                   point.ValueOrExpressionZ.ValueOrExpression);
        }

        /// <summary>
        /// Builds a new point instance on each get, so mutating one returned instance does not
        /// change the next one.
        /// </summary>
        public static PointExpressionsCmdData Unset
        {
            get
            {
                return new PointExpressionsCmdData(ValueOrExpressionCmdData.Unset, ValueOrExpressionCmdData.Unset,
                                                   ValueOrExpressionCmdData.Unset);
            }
        }

        public static PointExpressionsCmdData Zero
        {
            get
            {
                return new PointExpressionsCmdData(ValueOrExpressionCmdData.Zero, ValueOrExpressionCmdData.Zero,
                                                   ValueOrExpressionCmdData.Zero);
            }
        }

        /// <summary>
        /// Per-axis lock flags captured by SaveLocks. Until SaveLocks runs they hold false, so
        /// calling RestoreLocks first unlocks every axis.
        /// </summary>
        private bool savedIsLockedX;
        private bool savedIsLockedY;
        private bool savedIsLockedZ;
        private bool savedLocks;
        /// <summary>
        /// Takes the three given axis objects as they are and leaves the GmPoint link empty.
        /// </summary>
        public PointExpressionsCmdData(ValueOrExpressionCmdData expressionX, ValueOrExpressionCmdData expressionY,
                                       ValueOrExpressionCmdData expressionZ)
        {
            GmPoint = null;
            ValueOrExpressionX = expressionX;
            ValueOrExpressionY = expressionY;
            ValueOrExpressionZ = expressionZ;
        }

        /// <summary>
        /// Starts from unset axes, which SetGmPoint then overwrites axis by axis. The point must
        /// not be null, because SetGmPoint reads its Id and axes.
        /// </summary>
        public PointExpressionsCmdData(GmPoint point)
        {
            ValueOrExpressionX = ValueOrExpressionCmdData.Unset;
            ValueOrExpressionY = ValueOrExpressionCmdData.Unset;
            ValueOrExpressionZ = ValueOrExpressionCmdData.Unset;
            SetGmPoint(point);
        }

        /// <summary>
        /// Shares the GmPoint reference with the source but builds new axis wrappers according to
        /// cloneType. Those wrappers keep each source axis's lock flag.
        /// </summary>
        public PointExpressionsCmdData(PointExpressionsCmdData data, CloneTypes cloneType)
        {
            GmPoint = data.GmPoint;
            ValueOrExpressionX = new ValueOrExpressionCmdData(data.ValueOrExpressionX, cloneType);
            ValueOrExpressionY = new ValueOrExpressionCmdData(data.ValueOrExpressionY, cloneType);
            ValueOrExpressionZ = new ValueOrExpressionCmdData(data.ValueOrExpressionZ, cloneType);
        }

        public GmPoint GmPoint { get; set; }
        /// <summary>
        /// Recomputed from the three axis results on every get; nothing is cached.
        /// </summary>
        public CcPoint3d Location
        {
            get
            {
                return new CcPoint3d(ValueOrExpressionX.Result, ValueOrExpressionY.Result, ValueOrExpressionZ.Result);
            }
        }

        public ValueOrExpressionCmdData ValueOrExpressionX { get; private set; }
        public ValueOrExpressionCmdData ValueOrExpressionY { get; private set; }
        public ValueOrExpressionCmdData ValueOrExpressionZ { get; private set; }
        /// <summary>
        /// True when any single axis result equals the sentinel. For example, X=1, Y=sentinel and
        /// Z=0 gives true.
        /// </summary>
        public bool IsUnset
        {
            get
            {
                return ValueOrExpressionX.Result == UnsetValue ||
                       ValueOrExpressionY.Result == UnsetValue ||
                       ValueOrExpressionZ.Result == UnsetValue;
            }
        }
        public bool IsAllLocked
        {
            get { return ValueOrExpressionX.IsLocked && ValueOrExpressionY.IsLocked && ValueOrExpressionZ.IsLocked; }
        }

        public bool IsAnyLocked
        {
            get { return ValueOrExpressionX.IsLocked || ValueOrExpressionY.IsLocked || ValueOrExpressionZ.IsLocked; }
        }

        public void LockAll()
        {
            SetLocks(true, true, true);
        }

        public void UnlockAll()
        {
            SetLocks(false, false, false);
        }

        public void SaveLocks()
        {
            savedIsLockedX = ValueOrExpressionX.IsLocked;
            savedIsLockedY = ValueOrExpressionY.IsLocked;
            savedIsLockedZ = ValueOrExpressionZ.IsLocked;
            savedLocks = true;
        }

        /// <summary>
        /// Writes the saved flags back and clears savedLocks. It should follow a SaveLocks call,
        /// otherwise it applies the default false flags.
        /// </summary>
        public void RestoreLocks()
        {
            ValueOrExpressionX.IsLocked = savedIsLockedX;
            ValueOrExpressionY.IsLocked = savedIsLockedY;
            ValueOrExpressionZ.IsLocked = savedIsLockedZ;
            savedLocks = false;
        }

        public void SetLocks(bool isLockedX, bool isLockedY, bool isLockedZ)
        {
            ValueOrExpressionX.IsLocked = isLockedX;
            ValueOrExpressionY.IsLocked = isLockedY;
            ValueOrExpressionZ.IsLocked = isLockedZ;
        }

        /// <summary>
        /// Also drops the GmPoint link, so a later TryFindOrCreateGmPoint builds a new point
        /// instead of returning the old one.
        /// </summary>
        public void SetAsUnset()
        {
            GmPoint = null;
            ValueOrExpressionX.ValueOrExpression.SetUnset();
            ValueOrExpressionY.ValueOrExpression.SetUnset();
            ValueOrExpressionZ.ValueOrExpression.SetUnset();
        }

        public void SetAsZero()
        {
            GmPoint = null;
            ValueOrExpressionX.ValueOrExpression.SetZero();
            ValueOrExpressionY.ValueOrExpression.SetZero();
            ValueOrExpressionZ.ValueOrExpression.SetZero();
        }

        /// <summary>
        /// Locked axes keep their value or expression, yet the GmPoint link is always dropped.
        /// </summary>
        public void SetAsUnsetOnlyUnlocked()
        {
            GmPoint = null;
            if (!ValueOrExpressionX.IsLocked)
                ValueOrExpressionX.ValueOrExpression.SetUnset();
            if (!ValueOrExpressionY.IsLocked)
                ValueOrExpressionY.ValueOrExpression.SetUnset();
            if (!ValueOrExpressionZ.IsLocked)
                ValueOrExpressionZ.ValueOrExpression.SetUnset();
        }
        /// <summary>
        /// Each axis becomes a plain number: its expression is cleared. The link is dropped because
        /// the coordinates no longer come from a stored point.
        /// </summary>
        public void SetLocation(CcPoint3d point)
        {
            GmPoint = null;
            ValueOrExpressionX.ValueOrExpression.Value = point.X;
            ValueOrExpressionX.ValueOrExpression.ExpressionObject = null;
            ValueOrExpressionY.ValueOrExpression.Value = point.Y;
            ValueOrExpressionY.ValueOrExpression.ExpressionObject = null;
            ValueOrExpressionZ.ValueOrExpression.Value = point.Z;
            ValueOrExpressionZ.ValueOrExpression.ExpressionObject = null;
        }

        /// <summary>
        /// Copies the point axis by axis. An axis defined by an expression takes that expression
        /// and gets the sentinel as its Value; any other axis takes the numeric coordinate and
        /// loses its expression. For example, X given by an expression and Y=2 gives X = expression
        /// with sentinel value, and Y = 2 with no expression.
        /// </summary>
        public void SetGmPoint(GmPoint point)
        {
            GmPoint = point.Id > 0 ? point : null;
            if (point.ValueOrExpressionX.IsDefinedExpression)
            {
                ValueOrExpressionX.ValueOrExpression.ExpressionObject = point.ValueOrExpressionX.ExpressionObject;
                ValueOrExpressionX.ValueOrExpression.Value = UnsetValue;
            }
            else
            {
                ValueOrExpressionX.ValueOrExpression.Value = point.X;
                ValueOrExpressionX.ValueOrExpression.ExpressionObject = null;
            }
            if (point.ValueOrExpressionY.IsDefinedExpression)
            {
                ValueOrExpressionY.ValueOrExpression.ExpressionObject = point.ValueOrExpressionY.ExpressionObject;
                ValueOrExpressionY.ValueOrExpression.Value = UnsetValue;
            }
            else
            {
                ValueOrExpressionY.ValueOrExpression.Value = point.Y;
                ValueOrExpressionY.ValueOrExpression.ExpressionObject = null;
            }
            if (point.ValueOrExpressionZ.IsDefinedExpression)
            {
                ValueOrExpressionZ.ValueOrExpression.ExpressionObject = point.ValueOrExpressionZ.ExpressionObject;
                ValueOrExpressionZ.ValueOrExpression.Value = UnsetValue;
            }
            else
            {
                ValueOrExpressionZ.ValueOrExpression.Value = point.Z;
                ValueOrExpressionZ.ValueOrExpression.ExpressionObject = null;
            }
        }

        /// <summary>
        /// A linked point is returned as it is, and its IsValid decides the result. Otherwise a new
        /// GmPoint is built from this data. With detectInSpace true (the default), the call fails
        /// when that point's mesh is not in space. The new point is returned through out even when
        /// the result is false, and it is not stored in GmPoint.
        /// </summary>
        public bool TryFindOrCreateGmPoint(CommandStamp stamp, bool crossLink, out GmPoint point, bool detectInSpace = true)
        {
            if (GmPoint != null)
            {
                point = GmPoint;
                return point.IsValid;
            }

            point = new GmPoint((LocationValuesOrExpressions)this, crossLink, null, stamp);
            if (detectInSpace && !GmObjectConstants.IsMeshInSpace(point.Mesh))
                return false;
            return point.IsValid;
        }
    }
}

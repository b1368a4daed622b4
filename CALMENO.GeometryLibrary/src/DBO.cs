/*
 * Abstract base that holds a geometry type and the _drawCycle flag, which subclasses flip to pick
 * one of two buffer slots; Clear deletes the subclass's GL buffers before resetting its metadata,
 * so the ids are still known when they are deleted.
 */
using System;

namespace CALMENO.GeometryLibrary
{
    public abstract class DBO
    {
        #region PRIVATE FIELDS
        private BOTypes _type;

        protected bool _drawCycle;
        #endregion

        #region INTERNAL PROPERTIES
        public BOTypes Type => _type;
        #endregion

        #region CONSTRUCTORS
        protected DBO(BOTypes type)
        {
            _type = type;
            _drawCycle = false;
        }
        #endregion

        #region PUBLIC METHODS
        public void Clear()
        {
            DeleteBuffers();
            ResetValues();
        }
        #endregion

        #region PROTECTED METHODS
        protected abstract void ResetValues();
        protected abstract void DeleteBuffers();
        #endregion
    }
}

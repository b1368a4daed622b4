/*
 * Two checks decide whether element types get drawn: one looks at the global switches, the other
 * at a single type.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        /// <summary>
        /// 要素タイプを描画できない状態か
        /// </summary>
        private bool cannotDrawElementType()
        {
            // True when the master switch is off, or when all four category switches (BE, RE,
            // interface, spring) are off.
            return !Settings.ShowElementTypes
                || (!Settings.ShowBETypes && !Settings.ShowRETypes && !Settings.ShowInterfaceTypes && !Settings.ShowSpringTypes);
        }

        /// <summary>
        /// 要素タイプが描画可能か
        /// </summary>
        private bool isDrawableElementType(ElementType type)
        {
            // A type qualifies only if it is visible, assigned to geometry, and has at least one
            // entity that passes isVisibleEntity.
            return type.IsVisible && type.IsAssignedToGeometry
                && type.GeometryEntities.Any((GmObject g) => isVisibleEntity(g));
        }
    }
}

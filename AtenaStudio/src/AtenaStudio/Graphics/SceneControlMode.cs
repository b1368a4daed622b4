namespace AtenaStudio.Graphics
{
    /// <summary>
    /// Enumeracja typów tryu pracy widoku okna okna
    /// </summary>
    public enum SceneControlMode
    {
        /// <summary>
        /// None is the first member, so default(SceneControlMode) is None.
        /// </summary>
        None,
        Rotate,
        Pan,
        SelectPost,
        SelectPre,
        Place,
        ZoomWindow,
        ZoomIn,
        ZoomOut,
        ZoomWheel,
        LightPosition,
        Drag,
    }
}

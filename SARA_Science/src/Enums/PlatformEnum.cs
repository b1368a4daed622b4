namespace SARA_Science.Enums
{
    /// <summary>
    /// Platform variables
    /// </summary>
    public enum PlatformEnum
    {
            /// <summary>
            /// Target platform; pairs with the two entries in the AtenaTypeEnum descriptions.
            /// </summary>
            Win32,
            x64
    }
}

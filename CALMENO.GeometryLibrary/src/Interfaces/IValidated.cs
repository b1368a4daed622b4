/*
 * Reports validity, whether validation is still needed, and a method that computes it.
 */
namespace CALMENO.GeometryLibrary.Interfaces
{
    internal interface IValidated
    {
        bool IsValid { get; }
        bool NeedToValidate { get; }
        bool GetIsValid();
    }
}

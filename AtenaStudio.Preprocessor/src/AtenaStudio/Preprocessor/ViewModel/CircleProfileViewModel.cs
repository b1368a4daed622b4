namespace AtenaStudio.Preprocessor.ViewModel
{
    public class CircleProfileViewModel : ParametrizedProfileViewModel
    {
        /// <summary>
        /// Defaults to 1 so a newly created circle has a non-zero size; an edited profile gives its
        /// own radius.
        /// </summary>
        public double Radius { get; set; } = 1;

        public CircleProfileViewModel()
            : base()
        { }

        public CircleProfileViewModel(Data.Profiles.ParametrizedProfile profile)
            : base(profile)
        {
            Radius = ((CALMENO.GeometryLibrary.CcCircleProfile)profile.ProfileDef).Radius;
        }
    }
}

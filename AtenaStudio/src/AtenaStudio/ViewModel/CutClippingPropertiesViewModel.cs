/*
 * Keeps an editable copy of a scene's cut-plane view style, plane spacing values and two
 * automatic-position flags, without changing the post-process object until asked. The constructor
 * copies every value from the post-process object into private fields through the property
 * setters, and the UI edits only those copies. ApplyChanges writes them back. It compares the five
 * spacing values before assigning them and raises the static PlanesDeltaChanged event only when at
 * least one of them differed.
 */
using System;
using Xceed.Wpf.Toolkit;
using System.Collections.ObjectModel;
using AtenaStudio.ObjectModel;
using AtenaStudio.Graphics;
using AtenaStudio.UserInterface;
using System.Windows.Media.Media3D;
using AtenaStudio.Utils;
using AtenaStudio.Graphics.ColorScale;

namespace AtenaStudio.ViewModel
{
	public class CutClippingPropertiesViewModel : ViewModelBase
	{
		private Project project;
		private PostProcessScene scene;
		/// <summary>
		/// Taken from the scene once in the constructor; both setupProperties and ApplyChanges read
		/// and write through this reference.
		/// </summary>
		private RennoVex.PostProcess postProcess;

		private double absolutePlanesDeltaX;
		private double absolutePlanesDeltaY;
		private double absolutePlanesDeltaZ;
		private bool useRelativePlanesDelta;
		private double relativePlanesDelta;
		private RennoVex.CutPlaneViewStyles cutPlaneViewStyle;
		private bool clippingAutomaticUpdatePosition;
		private bool cutsAutomaticUpdatePosition;

		/// <summary>
		/// Static, so every handler subscribed through any instance runs when any instance applies
		/// changed spacing values.
		/// </summary>
		public static event Action PlanesDeltaChanged;

		#region Constructor

		public CutClippingPropertiesViewModel(PostProcessScene scene, Project project)
		{
			this.project = project;
			this.scene = scene;
			this.postProcess = scene.PostProcessObject;

            // Filled once here; the private setter raises no change notification, so later
            // replacement would not reach bindings.
            AvailableCutPlaneViewStyles = HelperFunctions.GetValuesOfEnum<RennoVex.CutPlaneViewStyles>(default(RennoVex.CutPlaneViewStyles));

            // Must run after postProcess is assigned, because setupProperties reads every value
            // from it.
            setupProperties();
		}

		#endregion

		#region Public properties

		public static ObservableCollection<ColorItem> StandardColors
		{
			get { return ColorScale.StandardColors; }
		}

        public RennoVex.CutPlaneViewStyles[] AvailableCutPlaneViewStyles { get; private set; }

        /// <summary>
        /// As with every property here, the setter only updates the local copy and raises a
        /// notification when the value actually differs; the post-process object is untouched until
        /// ApplyChanges.
        /// </summary>
        public RennoVex.CutPlaneViewStyles CutPlaneViewStyle
        {
            get { return cutPlaneViewStyle; }
            set
            {
                if (cutPlaneViewStyle != value)
                {
                    cutPlaneViewStyle = value;
                    OnPropertyChanged("CutPlaneViewStyle");
                }
            }
        }

		public bool UseRelativePlanesDelta
		{
			get { return useRelativePlanesDelta; }
			set
			{
				if (useRelativePlanesDelta != value)
				{
					useRelativePlanesDelta = value;
					OnPropertyChanged("UseRelativePlanesDelta");
				}
			}
		}

        public double RelativePlanesDelta
        {
            get { return relativePlanesDelta; }
            set
            {
                // Exact double comparison, so assigning the same value again raises no
                // notification.
                if (relativePlanesDelta != value)
                {
                    relativePlanesDelta = value;
                    OnPropertyChanged("RelativePlanesDelta");
                }
            }
        }		

        public double AbsolutePlanesDeltaX
        {
            get { return absolutePlanesDeltaX; }
            set
            {
                if (absolutePlanesDeltaX != value)
                {
                    absolutePlanesDeltaX = value;
                    OnPropertyChanged("AbsolutePlanesDeltaX");
                }
            }
        }

        public double AbsolutePlanesDeltaY
        {
            get { return absolutePlanesDeltaY; }
            set
            {
                if (absolutePlanesDeltaY != value)
                {
                    absolutePlanesDeltaY = value;
                    OnPropertyChanged("AbsolutePlanesDeltaY");
                }
            }
        }

        public double AbsolutePlanesDeltaZ
        {
            get { return absolutePlanesDeltaZ; }
            set
            {
                if (absolutePlanesDeltaZ != value)
                {
                    absolutePlanesDeltaZ = value;
                    OnPropertyChanged("AbsolutePlanesDeltaZ");
                }
            }
        }

        public bool ClippingAutomaticUpdatePosition
        {
            get { return clippingAutomaticUpdatePosition; }
            set
            {
                if (clippingAutomaticUpdatePosition != value)
                {
                    clippingAutomaticUpdatePosition = value;
                    OnPropertyChanged("ClippingAutomaticUpdatePosition");
                }
            }
        }

        public bool CutsAutomaticUpdatePosition
        {
            get { return cutsAutomaticUpdatePosition; }
            set
            {
                if (cutsAutomaticUpdatePosition != value)
                {
                    cutsAutomaticUpdatePosition = value;
                    OnPropertyChanged("CutsAutomaticUpdatePosition");
                }
            }
        }
		#endregion

		#region Public functions

        public void ApplyChanges()
		{
            // Written back unconditionally and raises no event, unlike the spacing values below.
            postProcess.CutPlaneViewStyle = CutPlaneViewStyle;

            bool callPlanesDeltaChangedEvent = false;
            // The comparison must happen before the assignments below, or the values would always
            // match and the event would never fire. For example, if only AbsolutePlanesDeltaX goes
            // from 1 to 2, the flag becomes true.
            if (postProcess.UseRelativePlanesDelta != UseRelativePlanesDelta || postProcess.RelativePlanesDelta != RelativePlanesDelta ||
                postProcess.AbsolutePlanesDeltaX != AbsolutePlanesDeltaX || postProcess.AbsolutePlanesDeltaY != AbsolutePlanesDeltaY || postProcess.AbsolutePlanesDeltaZ != AbsolutePlanesDeltaZ)
            {
                callPlanesDeltaChangedEvent = true;
            }

            postProcess.UseRelativePlanesDelta = UseRelativePlanesDelta;
            postProcess.RelativePlanesDelta = RelativePlanesDelta;
            postProcess.AbsolutePlanesDeltaX = AbsolutePlanesDeltaX;
            postProcess.AbsolutePlanesDeltaY = AbsolutePlanesDeltaY;
            postProcess.AbsolutePlanesDeltaZ = AbsolutePlanesDeltaZ;

            // With no subscribers the event is null and nothing is called.
            if (callPlanesDeltaChangedEvent && PlanesDeltaChanged != null)
            {
                PlanesDeltaChanged();
            }

            // These flags are assigned after the event, so handlers running inside
            // PlanesDeltaChanged still see their previous values on postProcess.
            postProcess.ClippingAutomaticUpdatePosition = ClippingAutomaticUpdatePosition;
            // Reads the backing field directly, which always holds the same value the property
            // getter returns.
            postProcess.CutsAutomaticUpdatePosition = cutsAutomaticUpdatePosition;
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Assigning through the properties rather than the fields raises a change notification for
		/// each value that differs from the field's default.
		/// </summary>
		private void setupProperties()
		{
            CutPlaneViewStyle = postProcess.CutPlaneViewStyle;

            UseRelativePlanesDelta = postProcess.UseRelativePlanesDelta;
			RelativePlanesDelta = postProcess.RelativePlanesDelta;
			AbsolutePlanesDeltaX = postProcess.AbsolutePlanesDeltaX;
			AbsolutePlanesDeltaY = postProcess.AbsolutePlanesDeltaY;
			AbsolutePlanesDeltaZ = postProcess.AbsolutePlanesDeltaZ;

            ClippingAutomaticUpdatePosition = postProcess.ClippingAutomaticUpdatePosition;
            CutsAutomaticUpdatePosition = postProcess.CutsAutomaticUpdatePosition;
		}

		#endregion
	}
}

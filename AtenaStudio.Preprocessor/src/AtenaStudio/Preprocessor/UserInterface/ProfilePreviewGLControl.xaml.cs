/*
 * Draws a 2D preview of a parametrised cross-section profile and redraws it whenever the profile
 * view model raises PropertyChanged. Each Draw recomputes the profile's bounding box, derives a
 * scale and offset that centre the box, and then draws the profile, its local axes and centre, and
 * the global axes and origin, with later items over earlier ones. Only the Circle type is handled;
 * for other types the box keeps its previous value and no shape is drawn. The drawing methods read
 * the view model, so it has to come through the two-argument constructor.
 */
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Linq;
using System.Windows.Media;
using FWindows = System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Logica di interazione per ProfilePreviewGLControl.xaml
    /// </summary>
    public partial class ProfilePreviewGLControl : DialogGLControl
    {

        ParametrizedProfileViewModel _profile;
        private CcProfileType _profileType;
        public ProfilePreviewGLControl()
        {
            InitializeComponent();
        }

        public ProfilePreviewGLControl(CcProfileType type, ParametrizedProfileViewModel profile)
        {
            _profileType = type;
            _profile = profile;
            InitializeComponent();
            // Every property change redraws at once; the handler relies on _glControl having been
            // created by the host's Initialized event.
            _profile.PropertyChanged += Profile_PropertyChanged;
        }

        private void Profile_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Makes this control's context current so the redraw goes to it and not to another GL
            // control's context.
            _glControl.MakeCurrent();
            Draw();
        }


        public override void Draw()
        {
            // The box has to be current before the scale and offset are derived from it.
            UpdateProfileBox(_profileType);

            // The larger side of the box decides the zoom, so the shape keeps its aspect ratio.
            float sizeH = Math.Max(_maxPoint.X - _minPoint.X, _maxPoint.Y - _minPoint.Y);
            // The larger side spans 1.5 of the 2-unit view. For a circle of radius 2 centred at
            // (1, 0), the box is x -1..3 and y -2..2, so sizeH = 4 and the factor is 0.375. A
            // zero-size box divides by zero, which gives infinity for floats.
            _resizeFactor = 1.5f / sizeH;
            // Moves the scaled box centre to the view centre; in the example, centre (1, 0) gives
            // an offset of (-0.375, 0).
            _offset = new Vector3(-_centerPoint.X * _resizeFactor, -_centerPoint.Y * _resizeFactor, 0.0f);

            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            GL.PushMatrix();
            TransformModelViewMatrix();
            DrawProfile(_profileType);
            DrawProfileAxes();
            DrawProfileCenter();
            DrawGlobalAxes();
            DrawGlobalOrigin();
            GL.PopMatrix();

            _glControl.SwapBuffers();
        }

        private void UpdateProfileBox(CcProfileType type)
        {
            // Any type other than Circle leaves the previous box, which is initially -1..1.
            if (type != CcProfileType.Circle)
                return;
            // The view model has to be a CircleProfileViewModel, or the Radius read throws.
            CircleProfileViewModel circle = _profile as CircleProfileViewModel;
            CcCircle cc = new CcCircle(new CcPoint3d(_profile.OriginX, _profile.OriginY, 0.0), circle.Radius);
            _minPoint = cc.BoundingBox.Min.ToVector3();
            _maxPoint = cc.BoundingBox.Max.ToVector3();
            _centerPoint = cc.BoundingBox.Center.ToVector3();
        }

        private void DrawProfile(CcProfileType type)
        {
            if(type == CcProfileType.Circle)
                DrawCircleProfile();
        }

        private void DrawCircleProfile()
        {
            CircleProfileViewModel circle = _profile as CircleProfileViewModel;
            CcCircle cc = new CcCircle(new CcPoint3d(_profile.OriginX, _profile.OriginY, 0.0), circle.Radius);
            // The box is stored for the scale and offset.
            _minPoint = cc.BoundingBox.Min.ToVector3();
            _maxPoint = cc.BoundingBox.Max.ToVector3();
            _centerPoint = cc.BoundingBox.Center.ToVector3();
            CcPolyline pPolyline = new CcPolyline(cc.Approximate(SmoothingQuality.Fine, false));
            // Only profiles whose resulting type is Area get a translucent fill; the outline is
            // always drawn and closed.
            if (_profile.ResultingType == CcProfileResultingType.Area)
            {
                DrawPolylineArea(pPolyline);
            }
            DrawPolylineOutline(pPolyline, true);
        }


        private void DrawGlobalOrigin()
        {
            GL.Color4(_zAxisColor);
            GL.Begin(PrimitiveType.Points);
            GL.Vertex2(0.0f, 0.0f);
            GL.End();
        }

        private void DrawGlobalAxes()
        {
            GL.Begin(PrimitiveType.Lines);

            GL.Color4(_xAxisColor);
            // ±2/f in model units becomes ±2 GL units after scaling, so the axes run two view
            // widths' worth around the origin at any zoom.
            GL.Vertex2(-2.0 / _resizeFactor, 0.0);
            GL.Vertex2(2.0 / _resizeFactor, 0.0);

            GL.Color4(_yAxisColor);
            GL.Vertex2(0.0, 2.0 / _resizeFactor);
            GL.Vertex2(0.0, -2.0 / _resizeFactor);

            GL.End();
        }

        private void DrawProfileAxes()
        {
            // When the local frame coincides with the global one, the global axes already show it.
            if (_profile.OriginX == 0 && _profile.OriginY == 0 && _profile.AngleDegrees == 0)
            {
                return;
            }
            GL.Enable(EnableCap.LineStipple);
            // The base-2 string gives alternating pairs of on and off bits, and factor 2 doubles
            // each bit, which produces a dashed line.
            GL.LineStipple(2, Convert.ToInt16("0011001100110011", 2));
            GL.Begin(PrimitiveType.Lines);

            if (_profile.AngleDegrees == 0)
            {
                GL.Color4(_xAxisColor);
                GL.Vertex2(-2.0 / _resizeFactor + _profile.OriginX, _profile.OriginY);
                GL.Vertex2(2.0 / _resizeFactor + _profile.OriginX, _profile.OriginY);

                GL.Color4(_yAxisColor);
                GL.Vertex2(_profile.OriginX, 2.0 / _resizeFactor + _profile.OriginY);
                GL.Vertex2(_profile.OriginX, -2.0 / _resizeFactor + _profile.OriginY);
            }
            else
            {
                // Rotation followed by a uniform scale turns the unit end points into points 2.5/f
                // from the origin along the rotated axes. For example, at 90° with f = 1, (1, 0)
                // becomes (0, 2.5).
                Matrix matrix = Matrix.Identity;
                matrix.Rotate(_profile.AngleDegrees);
                matrix.Scale(2.5 / _resizeFactor, 2.5 / _resizeFactor);
                FWindows.Point pLeft = new FWindows.Point(-1.0, 0.0);
                FWindows.Point pRight = new FWindows.Point(1.0, 0.0);
                // Top and bottom only give the y axis its two ends; swapping them draws the same
                // segment.
                FWindows.Point pTop = new FWindows.Point(0.0, -1.0);
                FWindows.Point pBottom = new FWindows.Point(0.0, 1.0);
                pLeft = matrix.Transform(pLeft);
                pRight = matrix.Transform(pRight);
                pTop = matrix.Transform(pTop);
                pBottom = matrix.Transform(pBottom);

                GL.Color4(_xAxisColor);
                GL.Vertex2(pLeft.X + _profile.OriginX, pLeft.Y + _profile.OriginY);
                GL.Vertex2(pRight.X + _profile.OriginX, pRight.Y + _profile.OriginY);

                GL.Color4(_yAxisColor);
                GL.Vertex2(pTop.X + _profile.OriginX, pTop.Y + _profile.OriginY);
                GL.Vertex2(pBottom.X + _profile.OriginX, pBottom.Y + _profile.OriginY);
            }

            GL.End();
            // Turned off again so that lines drawn afterwards are solid.
            GL.Disable(EnableCap.LineStipple);
        }

        private void DrawProfileCenter()
        {
            // A centre at the global origin is already marked by the global origin point.
            if (_profile.OriginX == 0 && _profile.OriginY == 0)
            {
                return;
            }

            GL.Color4(_outlineColor);
            GL.Begin(PrimitiveType.Points);
            GL.Vertex2(_profile.OriginX, _profile.OriginY);
            GL.End();
        }
    }
}

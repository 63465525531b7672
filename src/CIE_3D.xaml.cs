/*
 * WPF user control that renders a 3D color chart with SharpGL. Two _3D_Series, one for targets and
 * one for measured values, turn the bound point collections into drawable points, and a GamutFrame
 * built from the gamut data draws the outline. Changes to the CIE type, the target collection, the
 * axis property provider or the gamut settings rebuild the series bindings, the gamut frame or
 * both through dependency-property callbacks. The OpenGLDraw handler sets the camera from
 * CameraCenter and OrientationInfo, then draws the scene, axes, targets, measured points and gamut
 * in that order.
 */
using CalMAN_Workflow;
using Cal.CalIO;
using CalWinCOM;
using SharpGL;
using SharpGL.SceneGraph;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static System.Windows.DependencyProperty;
using static System.Windows.PropertyMetadata;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for CIE_3D.xaml
    /// </summary>
    public partial class CIE_3D : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The target series binds its ItemsSource to TargetData and the measured series to
        /// MeasuredData, then the zoom range, bindings and gamut are set up for the default Lab
        /// configuration.
        /// </summary>
        public CIE_3D()
        {
            // InitializeComponent must run first, because ResetCIE_Type below reads and sets
            // zoom_scroll, which is defined in the XAML.
            InitializeComponent();
            //bind up to the target data
            System.Windows.Data.BindingOperations.SetBinding(TargetSeries, _3D_Series.ItemsSourceProperty, new Binding("TargetData") { Source = this });
            //bind up to the Measured data
            System.Windows.Data.BindingOperations.SetBinding(MeasuredSeries, _3D_Series.ItemsSourceProperty, new Binding("MeasuredData") { Source = this });
            //setup the initial gamut
            ResetCIE_Type();
        }

        #region Properties
        /// <summary>
        /// The default center is (0,0,1). The change callback does nothing, so a new center takes
        /// effect on the next draw, where the value is read directly.
        /// </summary>
        public static DependencyProperty CameraCenterProperty = Register("CameraCenter", typeof(Point3D), typeof(CIE_3D), new PropertyMetadata(new Point3D(0, 0, 1), UpdateCameraCenter));
        private static void UpdateCameraCenter(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }
        public Point3D CameraCenter
        {
            get { return (Point3D)GetValue(CameraCenterProperty); }
            set { SetValue(CameraCenterProperty, value); }
        }

        /// <summary>
        /// Registered under the name OrientationInfo. The callback moves this control's
        /// PropertyChanged subscription from the old CameraOrientation to the new one, so the old
        /// object no longer holds a handler to this control.
        /// </summary>
        public static DependencyProperty OrientationProperty = Register("OrientationInfo", typeof(CameraOrientation), typeof(CIE_3D), new PropertyMetadata(new PropertyChangedCallback(CameraAngleUpdated)));
        private static void CameraAngleUpdated(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var thisObj = obj as CIE_3D;
            if (thisObj != null)
            {
                var oldOri = e.OldValue as CameraOrientation;
                var newOri = e.NewValue as CameraOrientation;
                if (oldOri != null)
                {
                    oldOri.PropertyChanged -= thisObj.OrientationPropertyChanged;
                }
                if (newOri != null)
                {
                    newOri.PropertyChanged += thisObj.OrientationPropertyChanged;
                }
            }
        }
        private void OrientationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }
        public CameraOrientation OrientationInfo
        {
            get { return (CameraOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Replacing the gamut data rebuilds CurrentGamutOutline. A null value makes SetupGamut
        /// fall back to CalGamut.GetD65().
        /// </summary>
        public static DependencyProperty GamutOutlineDataProperty = Register("GamutOutlineData", typeof(CalGamut), typeof(CIE_3D), new PropertyMetadata(new PropertyChangedCallback(UpdateGamut)));
        public CalGamut GamutOutlineData
        {
            get { return (CalGamut)GetValue(GamutOutlineDataProperty); }
            set { SetValue(GamutOutlineDataProperty, value); }
        }
        public static void UpdateGamut(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var chart = obj as CIE_3D;
            if(chart != null)
            {
                chart.SetupGamut();
            }
        }

        /// <summary>
        /// Updates to a CIE Config type.  Sets the axis lengths, gamut outline, etc.
        /// </summary>
        public static DependencyProperty CIE_TypeProperty = Register("CIE_Type", typeof(CIE_Type_Config), typeof(CIE_3D), new PropertyMetadata(CIE_Type_Config.Lab_Config, new PropertyChangedCallback(UpdateCIE_Type)));
        public CIE_Type_Config CIE_Type
        {
            get { return (CIE_Type_Config)GetValue(CIE_TypeProperty); }
            set { SetValue(CIE_TypeProperty, value); }
        }
        /// <summary>
        /// Every CIE type change runs ResetCIE_Type, which also changes the zoom range and the
        /// PointSize that the series use as their glyph margin.
        /// </summary>
        public static void UpdateCIE_Type(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var thisChart = obj as CIE_3D;
            if (thisChart != null)
            {
                thisChart.ResetCIE_Type();
            }
        }

        /// <summary>
        /// Only the target collection has a change callback. MeasuredData reaches the chart only
        /// through the binding on MeasuredSeries.ItemsSource.
        /// </summary>
        public static DependencyProperty TargetDataProperty = Register("TargetData", typeof(IEnumerable<MeasureDataPoint>), typeof(CIE_3D), new PropertyMetadata(new PropertyChangedCallback(UpdateTarget)));
        public IEnumerable<MeasureDataPoint> TargetData
        {
            get { return (IEnumerable<MeasureDataPoint>)GetValue(TargetDataProperty); }
            set { SetValue(TargetDataProperty, value); }
        }
        public static void UpdateTarget(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // These as-casts mean that only ObservableCollection instances get collection-change
            // tracking here. Any other IEnumerable still triggers the rebuild below, but later
            // edits to it are not followed by this control.
            var oldList = e.OldValue as System.Collections.ObjectModel.ObservableCollection<MeasureDataPoint>;
            var newList = e.NewValue as System.Collections.ObjectModel.ObservableCollection<MeasureDataPoint>;

            var thisChart = obj as CIE_3D;
            if (thisChart != null)
            {
                if (oldList != null)
                {//unsubscribe to collection changed
                    oldList.CollectionChanged -= thisChart.oldList_CollectionChanged;
                }
                if(newList != null)
                {//subscribe to collection changed
                    newList.CollectionChanged += thisChart.oldList_CollectionChanged;
                }
                // Every change of the target collection resets the bindings of both series and
                // rebuilds the gamut frame.
                thisChart.Reset_XYZ_Bindings();
                thisChart.SetupGamut();
            }
        }
        private void oldList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // UpdateTarget attaches this handler to the current target list. Each add, remove or
            // reset rebuilds both series and the gamut frame.
            Reset_XYZ_Bindings();
            SetupGamut();
        }

        public static DependencyProperty MeasuredDataProperty = Register("MeasuredData", typeof(IEnumerable<MeasureDataPoint>), typeof(CIE_3D));
        public IEnumerable<MeasureDataPoint> MeasuredData
        {
            get { return (IEnumerable<MeasureDataPoint>)GetValue(MeasuredDataProperty); }
            set { SetValue(MeasuredDataProperty, value); }
        }

        /// <summary>
        /// Outline type and complexity share the UpdateGamut callback. Complexity is used by
        /// CalculateRamps when the frame is rebuilt, and the type is passed to GetShadedFrame on
        /// each draw.
        /// </summary>
        public static DependencyProperty GamutOutlineTypeProperty = Register("GamutOutlineType", typeof(GamutOutlineTypes), typeof(CIE_3D), new PropertyMetadata(new PropertyChangedCallback(UpdateGamut)));
        public GamutOutlineTypes GamutOutlineType
        {
            get { return (GamutOutlineTypes)GetValue(GamutOutlineTypeProperty); }
            set { SetValue(GamutOutlineTypeProperty, value); }
        }

        public static DependencyProperty GamutOutlineComplexityProperty = Register("GamutOutlineComplexity", typeof(GamutOutlineComplexities), typeof(CIE_3D), new PropertyMetadata(new PropertyChangedCallback(UpdateGamut)));
        public GamutOutlineComplexities GamutOutlineComplexity
        {
            get { return (GamutOutlineComplexities)GetValue(GamutOutlineComplexityProperty); }
            set { SetValue(GamutOutlineComplexityProperty, value); }
        }

        /// <summary>
        /// Setting or clearing the provider rebinds both series. A null provider clears their
        /// bindings, so neither series holds any points.
        /// </summary>
        public static readonly DependencyProperty ThreeD_AxisPropInfoProperty = Register(nameof(ThreeD_AxisPropInfo), typeof(I3D_PropProvider), typeof(CIE_3D), new PropertyMetadata((d, e) => ((CIE_3D)d).Reset_XYZ_Bindings()));
        public I3D_PropProvider ThreeD_AxisPropInfo
        {
            get { return (I3D_PropProvider)GetValue(ThreeD_AxisPropInfoProperty); }
            set { SetValue(ThreeD_AxisPropInfoProperty, value); }
        }
        #endregion

        #region Constructor Helpers
        private void ResetCIE_Type()
        {
            zoom_scroll.Maximum = CIE_Type.Zoom_Scroll_Max;
            // When the current zoom exceeds the new type's maximum, the orientation's zoom is set
            // back to the type's default. Without an OrientationInfo, the scroller value is left
            // as it is.
            if (zoom_scroll.Value > zoom_scroll.Maximum && OrientationInfo != null)
            {
                OrientationInfo.Zoom = CIE_Type.Zoom_Scroll_Default;
            }
            Reset_XYZ_Bindings();
            SetupGamut();
            // Raised by hand so that listeners on this control's INotifyPropertyChanged side also
            // see the CIE_Type change.
            OnPropertyChanged(nameof(CIE_Type));
        }

        /// <summary>
        /// Each call builds a new GamutFrame, switches it to the coordinate system of the current
        /// CIE type and precomputes its ramps at the chosen complexity. The draw handler uses
        /// whatever frame was built last.
        /// </summary>
        private void SetupGamut()
        {
            var testGamut = this.GamutOutlineData;
            if (testGamut == null)
            {
                testGamut = CalGamut.GetD65();
            }
            CurrentGamutOutline = new GamutFrame(testGamut);
            CurrentGamutOutline.SetCoordinateSystem(this.CIE_Type.ConfigType);
            CurrentGamutOutline.CalculateRamps(GamutOutlineComplexity);
        }
        #endregion

        #region Initialization and draw
        // Handles the OpenGLDraw event of the openGLControl control.
        private void openGLControl_OpenGLDraw(object sender, OpenGLEventArgs args)
        {
            //  Get the OpenGL object.
            OpenGL gl = openGLControl.OpenGL;

            //  Clear the color and depth buffers.
            gl.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);

            //  Reset the modelview matrix.
            gl.LoadIdentity();

            //1) get center = this.CameraCenter
            var center = this.CameraCenter;
            if (center == null)
            {
                return;
            }

            // Without an orientation the camera position cannot be computed, so the frame stays
            // cleared with nothing drawn.
            if (OrientationInfo == null)
            {
                return;
            }
            Cal.CalIO.Vector3 upVect;
            // CameraFromPoint computes the camera position and the up vector from the center and
            // the orientation's scroller values. LookAt then aims the camera at CameraCenter.
            var cameraPoint = CameraFromPoint.UpdateCameraFromScrollers(this.CameraCenter, OrientationInfo, out upVect);
            gl.LookAt(cameraPoint.X, cameraPoint.Y, cameraPoint.Z, this.CameraCenter.X, this.CameraCenter.Y, this.CameraCenter.Z, upVect.X, upVect.Y, upVect.Z);

            // The scene and axes are drawn first, then the target and measured points, and the
            // gamut outline last.
            _3D_Chart_Scene.DrawScene(gl, this.CIE_Type);
            _3D_Chart_Scene.DrawAxis(gl, this.CIE_Type);
            //draw the targets
            foreach (var item in this.TargetSeries.DataPoints)
            {
                item.DrawModel(gl);
            }
            //draw the measured
            foreach (var item in this.MeasuredSeries.DataPoints)
            {
                item.DrawModel(gl);
            }
            //need to know which type of outline to use
            //"DeltaEStep", "TriangleMesh", "ConstBrightness"
            CurrentGamutOutline.GetShadedFrame(GamutOutlineType, gl);

            // Draw the frame rate.
            openGLControl.DrawFPS = true;
            gl.End();
        }
        // Handles the OpenGLInitialized event of the openGLControl control.
        private void openGLControl_OpenGLInitialized(object sender, OpenGLEventArgs args)
        {
            //  Get the OpenGL object.
            OpenGL gl = openGLControl.OpenGL;

            // Blending and line smoothing are enabled once here and stay in effect for every later
            // draw.
            gl.Enable(OpenGL.GL_BLEND);
            gl.Enable(OpenGL.GL_LINE_SMOOTH);
            gl.Hint(OpenGL.GL_LINE_SMOOTH_HINT, OpenGL.GL_DONT_CARE);
            gl.LineWidth(.02f);

            // The clear color defaults to black. Only a SolidColorBrush background is copied, with
            // each byte scaled to the 0-1 range GL expects; for example, 128 becomes 128/255,
            // about 0.502.
            var backColor = System.Windows.Media.Color.FromRgb(0, 0, 0);
            var solidBack = (this.Background as System.Windows.Media.SolidColorBrush);
            if (solidBack != null)
            {
                backColor = (this.Background as System.Windows.Media.SolidColorBrush).Color;
            }
            gl.ClearColor(backColor.R / 255f, backColor.G / 255f, backColor.B / 255f, 1f);
        }

        // Handles the Resized event of the openGLControl control.
        private void openGLControl_Resized(object sender, OpenGLEventArgs args)
        {
            //  Get the OpenGL object.
            OpenGL gl = openGLControl.OpenGL;

            // setup the projection
            gl.MatrixMode(OpenGL.GL_PROJECTION);
            gl.LoadIdentity();
            // The perspective uses an 80-degree field of view, an aspect ratio from the control's
            // actual size, and near and far planes at 0.0001 and 400. Switching back to modelview
            // afterwards means the draw handler's LoadIdentity resets the camera matrix, not the
            // projection.
            gl.Perspective(80.0, openGLControl.ActualWidth / openGLControl.ActualHeight, .0001, 400.0);
            gl.MatrixMode(OpenGL.GL_MODELVIEW);
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event <see cref="PropertyChanged"/>
        /// </summary>
        /// <param name="propertyName">Property name that was changed</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local prevents a failure if the last subscriber is removed
            // between the null check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Controller Methods
        /// <summary>
        /// Either the X, Y or Z property has changed, reset the param values
        /// </summary>
        private void Reset_XYZ_Bindings()
        {
            if (this.ThreeD_AxisPropInfo != null)
            {
                // The measured and target series read different properties from the same provider
                // (X_Prop versus Target_X_Prop). Both use PC_Color_Prop for color and the CIE
                // type's PointSize as the glyph margin.
                MeasuredSeries.SetNewBindingVals(this.ThreeD_AxisPropInfo.X_Prop, this.ThreeD_AxisPropInfo.Y_Prop, this.ThreeD_AxisPropInfo.Z_Prop, MeasureDataPoint.PC_Color_Prop, CIE_Type.PointSize);
                TargetSeries.SetNewBindingVals(this.ThreeD_AxisPropInfo.Target_X_Prop, this.ThreeD_AxisPropInfo.Target_Y_Prop, this.ThreeD_AxisPropInfo.Target_Z_Prop, MeasureDataPoint.PC_Color_Prop, CIE_Type.PointSize);
            }
            else
            {
                MeasuredSeries.ClearSeriesBindings();
                TargetSeries.ClearSeriesBindings();
            }
        }
        #endregion

        #region Export stuff
        public Point3D GamutCenter { private set; get; }
        private void ControlContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When DataContext becomes null, the draw handler is detached so the GL control stops
            // drawing this chart. A non-null context attaches it.
            if (e.NewValue == null)
            {//unsubscribe from DataContext subscribers
                openGLControl.OpenGLDraw -= openGLControl_OpenGLDraw;
                return;
            }
            openGLControl.OpenGLDraw += openGLControl_OpenGLDraw;
        } 
        #endregion

        /// <summary>
        /// Contains the values for the measured data series
        /// </summary>
        _3D_Series MeasuredSeries = new _3D_Series(_3D_Series_Plot_Glyphs.MeasuredGlyph);
        /// <summary>
        /// Contains the values for the target series
        /// </summary>
        _3D_Series TargetSeries = new _3D_Series(_3D_Series_Plot_Glyphs.TargetGlyph);

        /// <summary>
        /// Mesh outline used by the gl to draw the outline
        /// </summary>
        private GamutFrame CurrentGamutOutline;
    }
    
}

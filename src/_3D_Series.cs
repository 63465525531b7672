/*
 * Turns a collection of MeasureDataPoint items into a list of drawable points, one per item. Each
 * point is a Target_3D_Point or a Measured_3D_Point, depending on the glyph type given at
 * construction. The list is rebuilt from scratch whenever the items source, a bound property or
 * the collection's contents change. The old points are disposed first, so their change
 * subscriptions are dropped. No points are built unless all four properties (X, Y, Z and color)
 * are set.
 */
using Cal.CalIO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;

namespace CalUI
{
    public class _3D_Series : DependencyObject
    {
        #region Items Source
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<MeasureDataPoint>), typeof(_3D_Series),
                                                                                                  new PropertyMetadata(UpdateListSource));
        /// <summary>
        /// List of Points that will be plotted by this Series
        /// </summary>
        public IEnumerable<MeasureDataPoint> ItemsSource
        {
            get { return (IEnumerable<MeasureDataPoint>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void UpdateListSource(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var thisObj = obj as _3D_Series;
            if (thisObj != null)
            {//remove the old collection and add new
                var old = e.OldValue as IEnumerable<MeasureDataPoint>;
                var newValues = e.NewValue as IEnumerable<MeasureDataPoint>;
                // Moves the collection-change subscription from the old source to the new one, so
                // only the current source triggers rebuilds.
                if(old is INotifyCollectionChanged)
                {
                    (old as INotifyCollectionChanged).CollectionChanged -= thisObj.ItemsSourceCollectionChanged;
                }
                if(newValues is INotifyCollectionChanged)
                {
                    (newValues as INotifyCollectionChanged).CollectionChanged += thisObj.ItemsSourceCollectionChanged;
                }
            }
            thisObj.BuildList();
        }

        private void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildList();
        }
        #endregion

        #region Bindings
        public PropertyInfo XProp
        {
            get { return _XProp; }
            set
            {
                // A new value is accepted only if it differs from the current one and is either
                // null or a property reflected from MeasureDataPoint; any other value is ignored
                // without error. Each accepted change rebuilds the whole list.
                if (_XProp != value && (value == null || value.ReflectedType == typeof(MeasureDataPoint)))
                {
                    _XProp = value;
                    BuildList();
                }
            }
        }
        private PropertyInfo _XProp = null;
        public PropertyInfo YProp
        {
            get { return _YProp; }
            set
            {
                if (_YProp != value && (value == null || value.ReflectedType == typeof(MeasureDataPoint)))
                {
                    _YProp = value;
                    BuildList();
                }
            }
        }
        private PropertyInfo _YProp = null;
        public PropertyInfo ZProp
        {
            get { return _ZProp; }
            set
            {
                if (_ZProp != value && (value == null || value.ReflectedType == typeof(MeasureDataPoint)))
                {
                    _ZProp = value;
                    BuildList();
                }
            }
        }
        private PropertyInfo _ZProp = null;
        public PropertyInfo ColorProp
        {
            get { return _ColorProp; }
            set
            {
                if (_ColorProp != value && (value == null || value.ReflectedType == typeof(MeasureDataPoint)))
                {
                    _ColorProp = value;
                    BuildList();
                }
            }
        }
        private PropertyInfo _ColorProp = null;
        public double Margin
        {
            get { return _Margin; }
            set
            {
                // Unlike the property setters, a margin change does not rebuild the list. It
                // pushes the new value into the existing points instead.
                if (_Margin != value)
                {
                    _Margin = value;
                    UpdateMargin();
                }
            }
        }
        private double _Margin = 0;

        public void SetNewBindingVals(PropertyInfo xProp, PropertyInfo yProp, PropertyInfo zProp, PropertyInfo colorProp, double margin)
        {
            // Writes the backing fields directly, which bypasses the setters' MeasureDataPoint
            // check and their separate rebuilds. The list is then rebuilt once for all five
            // values.
            _XProp = xProp;
            _YProp = yProp;
            _ZProp = zProp;
            _ColorProp = colorProp;
            _Margin = margin;
            BuildList();
        }

        public void ClearSeriesBindings()
        {
            _XProp = null;
            _YProp = null;
            _ZProp = null;
            _ColorProp = null;
            _Margin = 1;

            // With all four properties null, BuildList only disposes and clears, so the series
            // holds no points after this call.
            BuildList();
        }
        #endregion

        #region Controller Methods
        private void BuildList()
        {
            if(XProp == null || YProp == null || ZProp == null || ColorProp == null)
            {//there is a null X, Y, or Z provider, clear the list of points
                ClearAndDisposeDataPoints();
                return;
            }
            // Each old point is disposed before the rebuild so it drops its PropertyChanged
            // subscription on its source item.
            ClearAndDisposeDataPoints();
            if(ItemsSource != null)
            {
                foreach(var item in ItemsSource)
                {
                    // A glyph type other than these two cases adds no point for any item.
                    switch (GlyphType)
                    {
                        case _3D_Series_Plot_Glyphs.TargetGlyph:
                            DataPoints.Add(new Target_3D_Point(item, XProp, YProp, ZProp, ColorProp, Margin));
                            break;
                        case _3D_Series_Plot_Glyphs.MeasuredGlyph:
                            DataPoints.Add(new Measured_3D_Point(item, XProp, YProp, ZProp, ColorProp, Margin));
                            break;
                    }
                }
            }
        }

        private void ClearAndDisposeDataPoints()
        {
            foreach(var item in DataPoints)
            {
                item.Dispose();
            }
            DataPoints.Clear();
        }

        /// <summary>
        /// Updates the margins in each of the X, Y and Z directions of the cube when the scroller has moved.
        /// </summary>
        private void UpdateMargin()
        {
            // Each point only stores the new margin. The change appears on the next draw, where
            // the point reads Margin.
            foreach(Base3D_DataPoint target in DataPoints)
            {
                target.Margin = Margin;
            }
        }
        #endregion

        /// <summary>
        /// This is the live list. CIE_3D iterates it while drawing, and each rebuild replaces its
        /// contents in place.
        /// </summary>
        public List<Base3D_DataPoint> DataPoints { get { return _DataPoints; } }
        private List<Base3D_DataPoint> _DataPoints = new List<Base3D_DataPoint>();
        private _3D_Series_Plot_Glyphs GlyphType;

        public _3D_Series(_3D_Series_Plot_Glyphs glyphType)
        {
            // The glyph type is fixed for the life of the series and decides which point class
            // BuildList creates.
            GlyphType = glyphType;
        }
    }
}

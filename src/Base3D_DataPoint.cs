/*
 * Base class for one drawable point of a 3D series. It holds a source object, the reflected
 * properties that give its X, Y, Z and color, and a margin that subclasses use as the glyph size
 * in DrawModel. When the source raises property-change notifications, the constructor subscribes
 * to them and Dispose(true) removes that subscription, so owners must dispose the points they drop
 * to release the handler the source holds.
 */
using Cal.CalIO;
using SharpGL;
using System;
using System.Reflection;
using System.Windows.Media.Media3D;

namespace CalUI
{
    public abstract class Base3D_DataPoint : IDisposable
    {
        #region Constructor
        public Base3D_DataPoint(object sourceObj, PropertyInfo xProp, PropertyInfo yProp, PropertyInfo zProp, PropertyInfo colorProp, double margin)
        {
            // A null source is rejected up front because subclasses such as Measured_3D_Point read
            // every coordinate from it by reflection when drawing.
            if(sourceObj == null)
            {
                throw new ArgumentNullException("sourceObj is null");
            }
            this.sourceObj = sourceObj;
            if(sourceObj is System.ComponentModel.INotifyPropertyChanged)
            {
                (sourceObj as System.ComponentModel.INotifyPropertyChanged).PropertyChanged += GamutTarget_PropertyChanged;
            }
            X_Prop = xProp;
            Y_Prop = yProp;
            Z_Prop = zProp;
            Color_Prop = colorProp;
            _Margin = margin;
        }
        #endregion

        private void GamutTarget_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == X_Prop.Name || e.PropertyName == Y_Prop.Name || e.PropertyName == Z_Prop.Name || e.PropertyName == Color_Prop.Name)
            {
            }
        }

        #region Properties
        public double Margin 
        { 
            get { return _Margin; }
            set
            {
                if(_Margin != value)
                {
                    _Margin = value;
                }
            }
        }
        #endregion

        #region Functions
        public abstract void DrawModel(OpenGL gl);
        #endregion
    

        protected object sourceObj;
        protected PropertyInfo X_Prop;
        protected PropertyInfo Y_Prop;
        protected PropertyInfo Z_Prop;
        protected PropertyInfo Color_Prop;

        private double _Margin;
        #region IDisposable Support
        protected bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// disposing is true only on the Dispose() path; the finalizer passes false, so the event
        /// handler is removed only during explicit disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    var obj = sourceObj as System.ComponentModel.INotifyPropertyChanged;
                    if (obj != null)
                    {
                        obj.PropertyChanged -= GamutTarget_PropertyChanged;
                    }
                }

                // Set even when disposing is false, so a later Dispose() call does nothing.
                disposedValue = true;
            }
        }

        ~Base3D_DataPoint()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because cleanup has already run.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

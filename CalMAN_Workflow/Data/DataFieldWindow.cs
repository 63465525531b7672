/*
 * Keeps a data field window's shown value in step with what feeds it. Each settable property goes
 * through Follow, which moves a change handler from the old property object to the new one, so a
 * replaced object stops raising events here. A change of chart source picks the data again through
 * UpdateContext. Changes to scaling, read-only state, the picked source or its value go through
 * RequestVisuals, which announces CurrentDataField and raises UpdateVisualsRequest. The field
 * chooser gets this window as its source only once data is present (OnDataChanged).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalDB;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A window showing one value: a quantity of its data, a user field or a shared source's
    /// value, picked in FieldChooserProp. Its data is that of its layout's selected history, or
    /// of the history picked in ChartSourceProp.
    /// </summary>
    public partial class DataFieldWindow : DataChildWindow, IDataProviderPropSource
    {
        private DataProviderProperty fieldChooserProp;
        private DataSourceProperty chartSourceProp;
        private ScalingProperty scalingProp;
        private CheckBoxProperty readOnlyCheckBoxProp;
        /// <summary>
        /// The picked source this window listens to, kept so its handler can be removed when
        /// MyDataSource changes.
        /// </summary>
        private INotifyPropertyChanged followedSource;

        /// <summary>
        /// Each property is set through its setter, so handlers are attached from the start;
        /// FieldChooserProp is set before ChartSourceProp, whose setter runs UpdateContext and with
        /// it OnDataChanged, which reads fieldChooserProp.
        /// </summary>
        public DataFieldWindow() : base(ChildWindowTypes.DataField)
        {
            FieldChooserProp = new DataProviderProperty();
            ChartSourceProp = new DataSourceProperty();
            ScalingProp = new ScalingProperty();
            ReadOnlyCheckBoxProp = new CheckBoxProperty(CheckBoxTypes.ReadOnly);
            TextAlignmentProp = new TextAlignmentProperty();
            TabStopProp = new TabStopProperty();
            ConditionalActionProperty = new ActionLogicBaseProperty();
        }

        /// <summary>Raised when the field's control must be built again.</summary>
        public event EventHandler UpdateVisualsRequest;

        public DataProviderProperty FieldChooserProp
        {
            get { return fieldChooserProp; }
            set
            {
                // Null becomes a fresh default, so fieldChooserProp is not null after any set;
                // OnDataChanged then offers this window as the chooser's source if data is already
                // there.
                Follow(fieldChooserProp, value ?? new DataProviderProperty(), ref fieldChooserProp, FieldChooser_PropertyChanged);
                OnDataChanged();
            }
        }

        public DataSourceProperty ChartSourceProp
        {
            get { return chartSourceProp; }
            set
            {
                // UpdateContext runs after the swap because SelectContext reads chartSourceProp to
                // pick the history.
                Follow(chartSourceProp, value ?? new DataSourceProperty(), ref chartSourceProp, ChartSource_PropertyChanged);
                UpdateContext();
            }
        }

        public ScalingProperty ScalingProp
        {
            get { return scalingProp; }
            set { Follow(scalingProp, value ?? new ScalingProperty(), ref scalingProp, Scaling_PropertyChanged); }
        }

        public CheckBoxProperty ReadOnlyCheckBoxProp
        {
            get { return readOnlyCheckBoxProp; }
            set { Follow(readOnlyCheckBoxProp, value ?? new CheckBoxProperty(CheckBoxTypes.ReadOnly), ref readOnlyCheckBoxProp, ReadOnly_PropertyChanged); }
        }

        public TextAlignmentProperty TextAlignmentProp { get; set; }

        public TabStopProperty TabStopProp { get; set; }

        /// <summary>The actions run when a value is picked from the field's list.</summary>
        public ActionLogicBaseProperty ConditionalActionProperty { get; set; }

        /// <summary>The value shown.</summary>
        [XmlIgnore]
        public IFieldValue CurrentDataField
        {
            get { return fieldChooserProp.MyDataSource == null ? null : fieldChooserProp.MyDataSource.PropertyValue; }
        }

        /// <summary>Whether the window is on a report page.</summary>
        [XmlIgnore]
        public bool IsInReport
        {
            get { return WorkflowParent is ReportPage; }
        }

        [XmlIgnore]
        public LicensePermissions CurrentPermissions
        {
            get { return TheAppContext == null ? null : TheAppContext.LicensedFeatures.CurrentPermissions; }
        }

        [XmlIgnore]
        public CalAppContext TheAppContext
        {
            get { return ChildContext.TheAppContext; }
        }

        [XmlIgnore]
        public TemporaryCalibration CalibrationSessionInfo
        {
            get { return TheAppContext == null ? null : TheAppContext.ActiveCalibrationSession; }
        }

        protected override IEnumerable<PropertiesControlVM> GetProperties()
        {
            return base.GetProperties().Concat(new PropertiesControlVM[] { fieldChooserProp, ChartSourceProp, scalingProp, TextAlignmentProp, TabStopProp, readOnlyCheckBoxProp, ConditionalActionProperty });
        }

        /// <summary>The history picked in ChartSourceProp, else that of the layout.</summary>
        protected override IContextInfo SelectContext()
        {
            Workflow workflow = ChildContext.ParentWorkflow;
            // Only the first context the chart source yields for the workflow is used; with no
            // workflow, or none picked, the layout's selected history is shown.
            IContextInfo picked = workflow == null || chartSourceProp == null ? null : chartSourceProp.GetContexts(workflow).FirstOrDefault();
            return picked ?? base.SelectContext();
        }

        /// <summary>
        /// The field offers its sources once it has data (while a workflow is read, the picked
        /// value is kept until then).
        /// </summary>
        protected override void OnDataChanged()
        {
            // PropSource is set only while it is still null, so later data changes keep the
            // chooser's source; without data it stays unset.
            if (ChildCalContext != null && fieldChooserProp != null && fieldChooserProp.PropSource == null)
                fieldChooserProp.PropSource = this;
            base.OnDataChanged();
        }

        private void ChartSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateContext();
        }

        private void Scaling_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the chosen scaling rebuilds the control; other scaling
            // notifications are ignored.
            RequestVisuals(e.PropertyName == "SelectedScaling");
        }

        private void ReadOnly_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RequestVisuals(e.PropertyName == "IsRequested");
        }

        private void FieldChooser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MyDataSource")
            {
                // The handler leaves the previous source before it joins the new one, so a source
                // that was replaced no longer triggers rebuilds.
                if (followedSource != null)
                    followedSource.PropertyChanged -= Source_PropertyChanged;
                followedSource = fieldChooserProp.MyDataSource;
                if (followedSource != null)
                    followedSource.PropertyChanged += Source_PropertyChanged;
                RequestVisuals(true);
            }
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a new value of the followed source rebuilds the control.
            RequestVisuals(e.PropertyName == "PropertyValue");
        }

        private void RequestVisuals(bool request)
        {
            if (!request)
                return;
            // CurrentDataField is announced first, then the rebuild event is raised; the handler
            // is copied to a local first so it cannot become null between the check and the call.
            OnPropertyChanged("CurrentDataField");
            EventHandler handler = UpdateVisualsRequest;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The handler is removed from old only when old exists, then value is stored and hooked;
        /// value must not be null, which each setter ensures by supplying a default.
        /// </summary>
        private static void Follow<T>(T old, T value, ref T field, PropertyChangedEventHandler handler) where T : INotifyPropertyChanged
        {
            if (old != null)
                old.PropertyChanged -= handler;
            field = value;
            value.PropertyChanged += handler;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using CalAppPlatform;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A window on a layout or report page (chart, data field, button, text, image, hardware
    /// panel...): its kind, title, place and help. A window kind derives from this; what it
    /// saves are its public read/write members (XML-serialized, so it needs a parameterless
    /// constructor), and it lists its property view models in GetProperties.
    /// </summary>
    public partial class ChildWindow : SimpleDependencyObject, IActivate
    {
        public static readonly SimpleDependencyProperty WorkflowParentProperty = SimpleDependencyProperty.Register("WorkflowParent", typeof(WorkflowComponent), typeof(ChildWindow));

        /// <summary>
        /// The help and property panels of the main window, as MakeChildWindowRequest names them.
        /// </summary>
        public static readonly ChildWindow HelpPanel = new ChildWindow();

        public static readonly ChildWindow PropertyPanel = new ChildWindow();

        private static readonly Lazy<Dictionary<ChildWindowTypes, Type>> windowClasses = new Lazy<Dictionary<ChildWindowTypes, Type>>(FindWindowClasses);
        private TitleProperty titleProp;
        private BaseChildWindowProperties baseProps;
        private ReadOnlyObservableCollection<PropertiesControlVM> propertyList;
        private BasicHelpContent helpContent;

        public ChildWindow() : this(ChildWindowTypes.EndOfList)
        {
        }

        protected ChildWindow(ChildWindowTypes itemType)
        {
            ItemType = itemType;
            titleProp = new TitleProperty(Localizer.LOC(itemType.ToString()));
            BaseProps = new BaseChildWindowProperties();
        }

        [XmlAttribute]
        public ChildWindowTypes ItemType { get; set; }

        public TitleProperty TitleProp
        {
            get { return titleProp; }
            set { titleProp = value ?? new TitleProperty(); }
        }

        /// <summary>
        /// Position, size, stacking order and lock of the window.
        /// </summary>
        public BaseChildWindowProperties BaseProps
        {
            get { return baseProps; }
            set
            {
                if (baseProps != null)
                {
                    baseProps.PropertyChanged -= BaseProps_PropertyChanged;
                }
                baseProps = value ?? new BaseChildWindowProperties();
                baseProps.PropertyChanged += BaseProps_PropertyChanged;
            }
        }

        /// <summary>
        /// The saved form of the help; null until help is first asked for.
        /// </summary>
        public HelpContent_ElementBase_XML Help { get; set; }

        /// <summary>
        /// Help is saved once it holds text or topics, so reading it changes no design.
        /// </summary>
        public bool ShouldSerializeHelp()
        {
            return Help != null && !Help.IsEmpty;
        }

        /// <summary>
        /// The layout or report page that holds the window.
        /// </summary>
        [XmlIgnore]
        public WorkflowComponent WorkflowParent
        {
            get { return (WorkflowComponent)GetValue(WorkflowParentProperty); }
            internal set { SetValue(WorkflowParentProperty, value); }
        }

        public WorkflowBase ContainingWorkflow
        {
            get { return WorkflowParent == null ? null : WorkflowParent.ParentWorkflow; }
        }

        public bool IsInDesignMode
        {
            get
            {
                var workflow = ContainingWorkflow as Workflow;
                return workflow != null && workflow.IsInDesignMode;
            }
        }

        public string ElementName
        {
            get { return TitleProp.Title; }
        }

        [XmlIgnore]
        public ReadOnlyObservableCollection<PropertiesControlVM> PropertyList
        {
            get { return propertyList ?? (propertyList = new ReadOnlyObservableCollection<PropertiesControlVM>(new ObservableCollection<PropertiesControlVM>(GetProperties()))); }
        }

        [XmlIgnore]
        public IHelpContent HelpContent
        {
            get { return helpContent ?? (helpContent = new BasicHelpContent(Help ?? (Help = new HelpContent_ElementBase_XML()))); }
        }

        /// <summary>
        /// The list the window is in.
        /// </summary>
        internal ObservableCollection<ChildWindow> OwnerList { get; set; }

        /// <summary>
        /// The data the window shows: that of the selected history of its layout.
        /// </summary>
        internal CalContext CurrentDataContext
        {
            get
            {
                var layout = WorkflowParent as LayoutReportBase;
                var history = layout == null ? null : layout.SelectedHistory as DataHistory;
                return history == null ? null : history.calContext;
            }
        }

        private CalAppContext MainAppContext
        {
            get { return WorkflowParent == null ? null : WorkflowParent.MainAppContext; }
        }

        /// <summary>
        /// The ID of the workflow image the window shows, if any.
        /// </summary>
        internal virtual string ImageInUse
        {
            get { return null; }
        }

        /// <summary>
        /// A new window of the given kind: an instance of the window class (of this assembly)
        /// whose parameterless constructor makes that kind; null when there is none.
        /// </summary>
        public static ChildWindow Create(ChildWindowTypes itemType)
        {
            Type windowClass;
            return windowClasses.Value.TryGetValue(itemType, out windowClass) ? (ChildWindow)Activator.CreateInstance(windowClass) : null;
        }

        private static Dictionary<ChildWindowTypes, Type> FindWindowClasses()
        {
            var classes = new Dictionary<ChildWindowTypes, Type>();
            foreach (Type type in typeof(ChildWindow).Assembly.GetTypes().Where(t => t != typeof(ChildWindow) && !t.IsAbstract && typeof(ChildWindow).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                ChildWindowTypes kind = ((ChildWindow)Activator.CreateInstance(type)).ItemType;
                if (!classes.ContainsKey(kind))
                {
                    classes[kind] = type;
                }
            }
            return classes;
        }

        /// <summary>
        /// The property view models of PropertyList; window kinds add theirs.
        /// </summary>
        protected virtual IEnumerable<PropertiesControlVM> GetProperties()
        {
            yield return TitleProp;
            yield return BaseProps;
        }

        /// <summary>
        /// Makes the window the active element.
        /// </summary>
        public void SelectThisWindow()
        {
            CalAppContext context = MainAppContext;
            if (context != null)
            {
                context.ActiveElement = this;
            }
        }

        /// <summary>
        /// Removes the window from its layout; if it was active, its layout becomes active.
        /// </summary>
        public void CloseWindow()
        {
            WorkflowComponent parent = WorkflowParent;
            CalAppContext context = MainAppContext;
            if (OwnerList != null)
            {
                OwnerList.Remove(this);
            }
            if (context != null && context.ActiveElement == this)
            {
                context.ActiveElement = parent;
            }
        }

        /// <summary>
        /// Puts the window's place and size on its workflow's design grid while snapping is on.
        /// </summary>
        public void SnapToGrid()
        {
            var workflow = ContainingWorkflow as Workflow;
            if (workflow != null && workflow.SnapToGrid && workflow.SnapGridLength > 0)
            {
                double length = workflow.SnapGridLength;
                Func<double, double> snap = value => Math.Round(value / length) * length;
                BaseProps.Left = snap(BaseProps.Left);
                BaseProps.Top = snap(BaseProps.Top);
                BaseProps.ChildWidth = Math.Max(length, snap(BaseProps.ChildWidth));
                BaseProps.ChildHeight = Math.Max(length, snap(BaseProps.ChildHeight));
            }
        }

        /// <summary>
        /// Stacks the window above the others of its layout.
        /// </summary>
        public void BringToFront()
        {
            List<ChildWindow> others = Siblings();
            BaseProps.ChildZIndex = others.Count == 0 ? 1 : others.Max(w => w.BaseProps.ChildZIndex) + 1;
        }

        /// <summary>
        /// Stacks the window below the others of its layout.
        /// </summary>
        public void SendToBack()
        {
            BaseProps.ChildZIndexTriggerShift = 1;
        }

        /// <summary>
        /// Adds a window made from a copied design element to this window's layout.
        /// </summary>
        public void Paste(ChildWindowSaved childWindowSaved)
        {
            ChildWindow window = childWindowSaved == null ? null : childWindowSaved.Restore();
            if (window != null && OwnerList != null)
            {
                OwnerList.Add(window);
            }
        }

        /// <summary>
        /// The window in its saved form (a design element).
        /// </summary>
        public ChildWindowSaved GetXMLData()
        {
            return new ChildWindowSaved(this);
        }

        /// <summary>
        /// Makes the window active and asks for the help panel.
        /// </summary>
        public void GetWindowHelp()
        {
            OpenPanel(HelpPanel);
        }

        /// <summary>
        /// Makes the window active and asks for the property panel.
        /// </summary>
        public void GetWindowProperties()
        {
            OpenPanel(PropertyPanel);
        }

        private void OpenPanel(ChildWindow panel)
        {
            SelectThisWindow();
            CalAppContext context = MainAppContext;
            if (context != null)
            {
                context.MakeChildWindowRequest(panel, ChildWindowRequestType.Open);
            }
        }

        internal void NotifyDesignModeChanged()
        {
            OnPropertyChanged("IsInDesignMode");
        }

        public override string ToString()
        {
            return TitleProp.Title;
        }

        private List<ChildWindow> Siblings()
        {
            return OwnerList == null ? new List<ChildWindow>() : OwnerList.Where(w => w != this).ToList();
        }

        /// <summary>
        /// A raised shift trigger sends the window back: it takes stacking index 0 and the
        /// others move up, keeping their order, so the lowest of them is at 1.
        /// </summary>
        private void BaseProps_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ChildZIndexTriggerShift" && baseProps.ChildZIndexTriggerShift != 0)
            {
                List<ChildWindow> others = Siblings();
                int lowest = others.Count == 0 ? 0 : others.Min(w => w.BaseProps.ChildZIndex);
                foreach (ChildWindow other in others)
                {
                    other.BaseProps.ChildZIndex += 1 - lowest;
                }
                baseProps.ChildZIndex = 0;
                baseProps.ChildZIndexTriggerShift = 0;
            }
        }
    }
}

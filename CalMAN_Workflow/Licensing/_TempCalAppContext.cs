namespace CalMAN_Workflow { public abstract partial class CalAppContext : CalBinding.SimpleDependencyObject { } }

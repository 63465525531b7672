using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using CalAppPlatform;
using CalMAN_Workflow;


namespace CalUI
{
    /// <summary>
    /// represents a single action CalMAN can trigger.   
    /// </summary>
    public class ActionableObject
    {
        private static object creationLocker = new object();


        /// <summary>
        /// Built once when the type initialises, one entry per agent. GetActions hands out this
        /// same array, so changes by any caller are seen by all.
        /// </summary>
        static ActionableObject[] _Actions = new ActionableObject[]{CreateAction(ActionAgents.Meter, typeof(MeterActions)),
                                                                     CreateAction(ActionAgents.Source, typeof(SourceActions)),
                                                                     CreateAction(ActionAgents.Display, typeof(DisplayActions)),
                                                                     CreateAction(ActionAgents.DataSet, typeof(DataSetActions)),
                                                                     CreateAction(ActionAgents.Workflow, typeof(WorkflowActions)),
                                                                     CreateAction(ActionAgents.Options, typeof(OptionActions)),
                                                                     CreateAction(ActionAgents.ApplicationShell, typeof(ApplicationShellActions)),
                                                                     CreateAction(ActionAgents.Links, typeof(LinkActions)),
                                                                    };



        /// <summary>
        /// An Action that can be triggered.
        /// </summary>
        private aoAction  agent;
        /// <summary>
        /// All Actions that this Action Could possibly have
        /// </summary>
        public List<aoAction> AllObjectActions { get; set; }

        /// <summary>
        /// all of this actions subtypes that should be visible.
        /// </summary>
        public aoAction[] FilteredObjectActions {get;set;}

        public static ActionableObject[] GetActions()
        {
            return _Actions;
        }



        /// <summary>
        /// Produces one aoAction for every name in the enum, in GetNames order. Names without a
        /// CategoryAttribute are still listed, with an empty category.
        /// </summary>
        private static ActionableObject CreateAction(ActionAgents AgentType, Type enumType)
        {     
            // The agent field holds the agent itself, so ToString and Command describe the agent, not any
            // single action in the list.
            ActionableObject ret = new ActionableObject() { agent = new aoAction(AgentType) };
            string[] memberStrings = Enum.GetNames(enumType);
            // The DeclaringType check drops members inherited from Enum and object, leaving only
            // the members the enum declares.
            IEnumerable<MemberInfo> members = enumType.GetMembers().Where(x => x.DeclaringType == enumType && x.GetCustomAttributes(typeof(CategoryAttribute), false).Count() > 0);
            List<aoAction> _AllObjectActions = new List<aoAction>();


            foreach (string MemberName in memberStrings)
            {
                MemberInfo mi = members.FirstOrDefault(m => m.Name == MemberName);
                string CategoryValue = string.Empty;
                // mi is non-null only when the member carries a CategoryAttribute, so the cast
                // below cannot receive null.
                if (mi != null)
                {
                    CategoryAttribute category = (CategoryAttribute)mi.GetCustomAttribute(typeof(CategoryAttribute));
                    CategoryValue = category.Category;
                }
                _AllObjectActions.Add(new aoAction(MemberName, CategoryValue));
            }               

            ret.AllObjectActions = _AllObjectActions;
            // A separate array, initially holding every action, so it can be replaced to filter
            // the view without changing AllObjectActions. The aoAction objects themselves are
            // shared.
            ret.FilteredObjectActions = _AllObjectActions.ToArray();

            return ret;
        }


        /// <summary>
        /// typically to use with GUI binding can show an action string.
        /// </summary>
        public override string ToString()
        {
            return agent.DisplayString;
        }


        /// <summary>
        /// the enum representing the action to be triggered.
        /// </summary>
        public string Command{get{return agent.Command;}
        }
            
    }
     /// <summary>
     /// so this is the actual real action enum class:
     /// it represents the action that can be triggered in CalMAN.
     /// Action agent determines what class of action is currently present, since the target type (Meter, pattern, action, etc
     /// can be converted to any of the command strings
     /// assembly based
     /// </summary>
    public class aoAction
    {
        public string Command { get; set; }
        public string Category;
        
        /// <summary>
        /// Used this constructor when you are querying an ActionableObject for all its actions
        /// </summary>
        public aoAction(string c, string d)
        {
            Command = c;
            Category = d;
        }

        /// <summary>
        /// Used when you know the Base Type you are looking for and need to find out what its possible actions are
        /// </summary>
        public aoAction(DataSetActions d)
        {
            // The single-enum constructors set only Command, so Category stays null, unlike the
            // empty string from the two-argument constructor.
            Command = d.ToString();
        }

        /// <summary>
        /// Used when you know the Base Type you are looking for and need to find out what its possible actions are
        /// </summary>
        public aoAction(MeterActions m)
        {
            Command = m.ToString();
        }

        /// <summary>
        /// Used when you know the Base Type you are looking for and need to find out what its possible actions are
        /// </summary>
        public aoAction(WorkflowActions w)
        {
            Command = w.ToString();
        }

        /// <summary>
        /// Used when you know the Base Type you are looking for and need to find out what its possible actions are
        /// </summary>
        public aoAction(SourceActions s)
        {
            Command = s.ToString();
        }

        /// <summary>
        /// so you can keep track of why you are getting this action, and override it to allow different or modified actions.
        /// </summary>
        public aoAction(ActionAgents a)
        {
            Command = a.ToString();
        }
        /// <summary>
        /// Used when you know the Base Type you are looking for and need to find out what its possible actions are
        /// </summary>
        public aoAction(LinkActions l)
        {
            Command = l.ToString();
        }

        /// <summary>
        /// helper to convert this class to a string
        /// </summary>
        public override string ToString()
        {
            return DisplayString;
        }

        /// <summary>
        /// this allows us to use localization for the things that a user sees.
        /// </summary>
        public string DisplayString { 
            get 
            { 
                // Command is the lookup key. The localized text is fetched on every read and never
                // stored.
                return Localizer.LOC(Command); 
            } 
        }
    }
}

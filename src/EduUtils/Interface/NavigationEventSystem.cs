namespace EduUtils
{
    namespace Interface
    {
        namespace Events
        {
            /// <summary>
            /// What a navigation request asks for, and where to.
            /// </summary>
            public class NavigationEventParams
            {
                /// <summary>
                /// Kinds of navigation events.
                /// </summary>
                public enum EventType
                {
                    START
                }

                /// <summary>
                /// What is navigated to.
                /// </summary>
                public enum NavigationTargetType
                {
                    CAPITOL,
                    MOVIE
                }

                public readonly EventType eventType;
                public readonly NavigationTargetType targetType;
                /// <summary>
                /// Extra information for the target, may be empty.
                /// </summary>
                public readonly string parameter;

                public NavigationEventParams(EventType eventType, NavigationTargetType targetType, string parameter)
                {
                    this.eventType = eventType;
                    this.targetType = targetType;
                    this.parameter = parameter;
                }
            }

            /// <summary>
            /// Shared channel of the interface's navigation requests.
            /// </summary>
            public class NavigationEventSystem
            {
                public delegate void NavigationDelegate(NavigationEventParams p);

                /// <summary>
                /// Raised by dispatchNavivigationStartEvent.
                /// </summary>
                public event NavigationDelegate NavigationStart;

                private static NavigationEventSystem instance;

                /// <summary>
                /// The shared instance.
                /// </summary>
                public static NavigationEventSystem getInstance()
                {
                    if (instance == null)
                    {
                        instance = new NavigationEventSystem();
                    }
                    return instance;
                }

                /// <summary>
                /// Asks for a navigation to start: raises NavigationStart with p.
                /// </summary>
                public void dispatchNavivigationStartEvent(NavigationEventParams p)
                {
                    if (NavigationStart != null)
                    {
                        NavigationStart(p);
                    }
                }
            }
        }
    }
}

namespace EduUtils
{
    namespace GameUtil
    {
        namespace RandomizerRules
        {
            /// <summary>
            /// Draws each value of min..max once, without repeats, until Reset.
            /// </summary>
            public class DefaultRandomRule : RandomRule
            {
                /// <summary>
                /// A rule over min..max, both included.
                /// </summary>
                public DefaultRandomRule(int min, int max)
                    : base(min, max)
                {
                }
            }
        }
    }
}

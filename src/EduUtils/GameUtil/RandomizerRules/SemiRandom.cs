using System.Collections.Generic;

namespace EduUtils
{
    namespace GameUtil
    {
        namespace RandomizerRules
        {
            /// <summary>
            /// Draws the values of min..max without repeats and refills itself when all are drawn,
            /// so it never runs out. The first draw after a refill is not the value drawn last,
            /// unless the range has only one value.
            /// </summary>
            public class SemiRandom : RandomRule
            {
                /// <summary>
                /// A rule over min..max, both included.
                /// </summary>
                public SemiRandom(int min, int max)
                    : base(min, max)
                {
                }

                /// <summary>
                /// Always true: the rule refills itself.
                /// </summary>
                public override bool hasNumbersLeft()
                {
                    return true;
                }

                /// <summary>
                /// Draws a value that is not blocked; when none is left, unblocks all and draws
                /// one that differs from the last value drawn.
                /// </summary>
                protected internal override int drawNext()
                {
                    List<int> free = freeValues();
                    if (free.Count == 0)
                    {
                        Reset();
                        free = freeValues();
                        if (free.Count > 1)
                        {
                            free.Remove(lastBlock);
                        }
                    }
                    return drawFrom(free);
                }
            }
        }
    }
}

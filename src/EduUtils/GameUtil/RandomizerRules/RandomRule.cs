using System.Collections.Generic;

namespace EduUtils
{
    namespace GameUtil
    {
        namespace RandomizerRules
        {
            /// <summary>
            /// Base of the rules of a <see cref="Randomizer"/>: draws from the whole numbers min..max
            /// (both included). A drawn value becomes blocked, and blocked values are not drawn
            /// again until they are unblocked or the rule is reset.
            /// </summary>
            public abstract class RandomRule
            {
                //Lowest and highest value of the range, both included.
                protected int min;
                protected int max;
                //Values that are not drawn now.
                protected HashSet<int> blocked = new HashSet<int>();
                //The value most recently drawn, -1 before the first draw.
                protected int lastBlock = -1;

                /// <summary>
                /// A rule over min..max, both included. Makes no random draw.
                /// </summary>
                public RandomRule(int min, int max)
                {
                    this.min = min;
                    this.max = max;
                }

                /// <summary>
                /// True while at least one value of the range is not blocked.
                /// </summary>
                public virtual bool hasNumbersLeft()
                {
                    return freeValues().Count > 0;
                }

                /// <summary>
                /// Unblocks every value.
                /// </summary>
                public virtual void Reset()
                {
                    blocked.Clear();
                }

                /// <summary>
                /// The value most recently drawn (-1 before the first draw).
                /// </summary>
                public int getLastBlock()
                {
                    return lastBlock;
                }

                /// <summary>
                /// Blocks a value so it is not drawn.
                /// </summary>
                public void addBlock(int value)
                {
                    blocked.Add(value);
                }

                /// <summary>
                /// Unblocks a value so it can be drawn again.
                /// </summary>
                public void removeBlock(int value)
                {
                    blocked.Remove(value);
                }

                /// <summary>
                /// Draws one of the values that are not blocked and blocks it. Throws an
                /// InvalidOperationException when every value is blocked.
                /// </summary>
                protected internal virtual int drawNext()
                {
                    return drawFrom(freeValues());
                }

                //The values of the range that are not blocked, in order.
                protected List<int> freeValues()
                {
                    List<int> free = new List<int>();
                    for (int value = min; value <= max; value++)
                    {
                        if (!blocked.Contains(value))
                        {
                            free.Add(value);
                        }
                    }
                    return free;
                }

                //Picks one of the candidates with UnityEngine.Random, blocks it and remembers it.
                protected int drawFrom(List<int> candidates)
                {
                    if (candidates.Count == 0)
                    {
                        throw new System.InvalidOperationException("No numbers left in " + min + ".." + max + "; reset the rule first.");
                    }
                    int value = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                    blocked.Add(value);
                    lastBlock = value;
                    return value;
                }
            }
        }
    }
}

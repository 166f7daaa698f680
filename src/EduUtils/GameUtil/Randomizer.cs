using System;
using System.Collections;
using EduUtils.GameUtil.RandomizerRules;

namespace EduUtils
{
    namespace GameUtil
    {
        /// <summary>
        /// Draws random whole numbers through a rule (<see cref="DefaultRandomRule"/> unless
        /// made by CreateRandomizer). The constructors make no draw, so a Randomizer can be made
        /// in a field initializer.
        /// </summary>
        public class Randomizer
        {
            /// <summary>
            /// The rule that draws and blocks the values.
            /// </summary>
            public RandomRule randomRule;

            //Whether getRandom() resets an empty rule before drawing.
            private bool autoReset;

            /// <summary>
            /// Draws from min..max, both included, each value once until the rule is reset.
            /// With autoReset, getRandom() refills the pool when it is empty.
            /// </summary>
            public Randomizer(int min, int max, bool autoReset = true)
                : this(new DefaultRandomRule(min, max), autoReset)
            {
            }

            /// <summary>
            /// Draws indexes of the collection, 0..Count-1.
            /// </summary>
            public Randomizer(ICollection collection, bool autoReset = true)
                : this(0, collection.Count - 1, autoReset)
            {
            }

            private Randomizer(RandomRule rule, bool autoReset)
            {
                randomRule = rule;
                this.autoReset = autoReset;
            }

            /// <summary>
            /// A randomizer over min..max, both included, with a rule of type T made from (min, max).
            /// </summary>
            public static Randomizer CreateRandomizer<T>(int min, int max, bool autoReset = true) where T : RandomRule
            {
                T rule = (T)Activator.CreateInstance(typeof(T), min, max);
                return new Randomizer(rule, autoReset);
            }

            /// <summary>
            /// A randomizer over the indexes of the collection, 0..Count-1, with a rule of type T.
            /// </summary>
            public static Randomizer CreateRandomizer<T>(ICollection collection, bool autoReset = true) where T : RandomRule
            {
                return CreateRandomizer<T>(0, collection.Count - 1, autoReset);
            }

            /// <summary>
            /// A randomizer over the range, both ends included, with a rule of type T.
            /// </summary>
            public static Randomizer CreateRandomizer<T>(NumberRange range, bool autoReset = true) where T : RandomRule
            {
                return CreateRandomizer<T>(range.min, range.max, autoReset);
            }

            /// <summary>
            /// Draws a value, resetting an empty rule first when the randomizer was made with
            /// autoReset.
            /// </summary>
            public int getRandom()
            {
                return getRandom(autoReset);
            }

            /// <summary>
            /// Draws a value. With autoReset an empty rule is reset before the draw; without it a
            /// rule with no numbers left throws an InvalidOperationException.
            /// </summary>
            public int getRandom(bool autoReset)
            {
                if (autoReset && !randomRule.hasNumbersLeft())
                {
                    randomRule.Reset();
                }
                return randomRule.drawNext();
            }
        }
    }
}

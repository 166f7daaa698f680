using System.Collections.Generic;

namespace EduUtils
{
    namespace Interface
    {
        namespace InterfacePlayList
        {
            /// <summary>
            /// One chapter of the interface, played action by action.
            /// </summary>
            public class Chapter
            {
                /// <summary>
                /// Index of the action the chapter is at.
                /// </summary>
                public int currentActionIndex;

                /// <summary>
                /// Starts the chapter over from its first action.
                /// </summary>
                public void Reset()
                {
                    currentActionIndex = 0;
                }
            }

            /// <summary>
            /// The chapters and the one selected.
            /// </summary>
            public static class ActionList
            {
                /// <summary>
                /// All chapters, in order.
                /// </summary>
                public static List<Chapter> chapters = new List<Chapter>();

                /// <summary>
                /// Index of the selected chapter in chapters.
                /// </summary>
                public static int currentChapterIndex;

                /// <summary>
                /// The chapter at currentChapterIndex.
                /// </summary>
                public static Chapter currentChapter
                {
                    get
                    {
                        return chapters[currentChapterIndex];
                    }
                }
            }
        }
    }
}

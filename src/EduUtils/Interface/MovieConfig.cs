namespace EduUtils
{
    namespace Interface
    {
        namespace Video
        {
            /// <summary>
            /// A movie to play and how to play it.
            /// </summary>
            public class MovieConfig
            {
                /// <summary>
                /// Where the movie file is read from.
                /// </summary>
                public enum MovieType
                {
                    NORMAL,
                    STREAMING_ASSETS
                }

                /// <summary>
                /// The movie made by the last Create, the one to play next.
                /// </summary>
                public static MovieConfig current;

                public string file;
                public string fromScene;
                public string returnScene;
                public bool skippable;
                public bool showControls;
                public bool loop;
                public bool muted;
                public bool returnOnEnd;
                public MovieType movieType;
                public bool unlockOnEnd;

                /// <summary>
                /// Makes the movie to play and keeps it in current.
                /// </summary>
                public static MovieConfig Create(string file, string fromScene, string returnScene, bool skippable, bool showControls,
                    bool loop, bool muted, bool returnOnEnd, MovieType movieType, bool unlockOnEnd)
                {
                    MovieConfig config = new MovieConfig();
                    config.file = file;
                    config.fromScene = fromScene;
                    config.returnScene = returnScene;
                    config.skippable = skippable;
                    config.showControls = showControls;
                    config.loop = loop;
                    config.muted = muted;
                    config.returnOnEnd = returnOnEnd;
                    config.movieType = movieType;
                    config.unlockOnEnd = unlockOnEnd;
                    current = config;
                    return config;
                }
            }
        }
    }
}

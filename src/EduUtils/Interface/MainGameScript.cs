using UnityEngine;

namespace EduUtils
{
    namespace Interface
    {
        /// <summary>
        /// How a game ended, for <see cref="MainGameScript"/>.die: Dead = 0 (lost), Victory = 1 (won).
        /// </summary>
        public enum MainScriptDieType
        {
            Dead = 0,
            Victory = 1
        }

        /// <summary>
        /// Base of the main script of a game. A game reports how it ended through die; the
        /// outcome is kept in <see cref="MainGameInfo.outcome"/>, where the shell reads it.
        /// Several main scripts may share a scene (a manager and its levels).
        /// </summary>
        public class MainGameScript : MonoBehaviour
        {
            /// <summary>
            /// Reports the end of the game: 0 lost (BAD), 1 won (GOOD). The outcome is logged and
            /// stored in <see cref="MainGameInfo.outcome"/>; a later call replaces an earlier one.
            /// </summary>
            protected void die(int outcome)
            {
                MainGameInfo.OutcomeType type = (MainGameInfo.OutcomeType)outcome;
                Debug.Log("Game over: " + type);
                MainGameInfo.outcome = type;
            }

            /// <summary>
            /// Reports the end of the game: Dead (lost) or Victory (won).
            /// </summary>
            protected void die(MainScriptDieType type)
            {
                die((int)type);
            }
        }
    }
}

/*
 * Exposes typed persisted settings over the base GetValueOrDefault and Save, each keyed by one of
 * the string constants below. Each getter casts the stored boxed value straight to bool or int, so
 * a value stored under the same key with another type makes the cast fail. Setters write through
 * immediately.
 */
using Assets.FenvilorLib.Unity3D.LocalStorage;
using UnityEngine;

namespace Assets.Scripts
{
    public class OptionsProvider : OptionsProviderBase
    {
        private const string LearnSounds_CurrentLetterIndexName = "LearnSounds_CurrentLetterIndex";
        private const string LearnSounds_LastUnlockedLetterName = "LearnSounds_LastUnlockedLetter";

        private const string BuildBlocks_CurrentLetterIndexName = "BuildBlocks_CurrentLetterIndex";
        private const string BuildBlocks_LastUnlockedLetterName = "BuildBlocks_LastUnlockedLetter";

        private const string MakeWordsLastName = "MakeWordsLast";
        private const string IdentifyVowelIntroShowedName = "IdentifyVowelIntroShowed";

        private const string PlayBackgroundSoundName = "PlayBackgroundSound";

        private const string LearnSounds_PassedLettersCountToRewardName = "LearnSounds_PassedLettersCountToReward";
        private const string BuildBlocks_PassedLettersCountToRewardName = "BuildBlocks_PassedLettersCountToReward";

        /// <summary>
        /// Defaults to true when nothing is saved. MediaPlayer reads this before fading the
        /// background music and skips the fade when it is false.
        /// </summary>
        public bool PlayBackgroundSound
        {
            get { return (bool)GetValueOrDefault(PlayBackgroundSoundName, true); }
            set { Save(PlayBackgroundSoundName, value); }
        }

        public bool IdentifyVowelIntroShowed
        {
            get { return (bool) GetValueOrDefault(IdentifyVowelIntroShowedName, false); }
            set { Save(IdentifyVowelIntroShowedName, value); }
        }

        public int MakeWordsLast
        {
            get { return (int) GetValueOrDefault(MakeWordsLastName, 0); }
            set { Save(MakeWordsLastName, value); }
        }

        public int BuildBlocks_LastUnlockedLetter
        {
            get { return (int) GetValueOrDefault(BuildBlocks_LastUnlockedLetterName, 0); }
            set { Save(BuildBlocks_LastUnlockedLetterName, value); }
        }

        /// <summary>
        /// Defaults to -1, which differs from every non-negative index. The last-unlocked values
        /// default to 0 instead.
        /// </summary>
        public int BuildBlocks_CurrentLetterIndex
        {
            get { return (int) GetValueOrDefault(BuildBlocks_CurrentLetterIndexName, -1); }
            set { Save(BuildBlocks_CurrentLetterIndexName, value); }
        }

        public int LearnSounds_LastUnlockedLetter
        {
            get { return (int) GetValueOrDefault(LearnSounds_LastUnlockedLetterName, 0); }
            set { Save(LearnSounds_LastUnlockedLetterName, value); }
        }

        public int LearnSounds_CurrentLetterIndex
        {
            get { return (int)GetValueOrDefault(LearnSounds_CurrentLetterIndexName, -1); }
            set { Save(LearnSounds_CurrentLetterIndexName, value); }
        }

        /// <summary>
        /// Both reward counters start at 0 when no value has been saved. The two games keep
        /// separate keys, so they never share a count.
        /// </summary>
        public int LearnSounds_PassedLettersCountToReward
        {
            get { return (int) GetValueOrDefault(LearnSounds_PassedLettersCountToRewardName, 0); }
            set { Save(LearnSounds_PassedLettersCountToRewardName, value); }
        }

        public int BuildBlocks_PassedLettersCountToReward
        {
            get { return (int) GetValueOrDefault(BuildBlocks_PassedLettersCountToRewardName, 0); }
            set { Save(BuildBlocks_PassedLettersCountToRewardName, value); }
        }
    }
}

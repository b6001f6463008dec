/*
 * Loads songs and sound effects from the Content folder beside the application on first use and
 * caches them by name, so later plays reuse the loaded asset. Songs go through the media player,
 * which holds one song at a time and repeats it. Each sound play creates its own instance. These
 * instances are tracked in a list, so stopped ones can be disposed on a later play and all of them
 * stopped at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Vision_Android
{
    /// <summary>
    /// Plays the songs (Content/Songs/name.ogg, repeating) and the sounds (Content/Sounds/name.wav).
    /// </summary>
    static class AudioManager
    {
        private static Dictionary<string, Song> mSongs = new Dictionary<string, Song>();
        private static Dictionary<string, SoundEffect> mSounds = new Dictionary<string, SoundEffect>();
        private static List<SoundEffectInstance> mPlayingSounds = new List<SoundEffectInstance>();

        private static string GetPath(string folder, string fileName)
        {
            return Path.Combine(AppContext.BaseDirectory, "Content", folder, fileName);
        }

        /// <summary>
        /// Plays the song from its start, over and over.
        /// </summary>
        public static void PlaySong(string name)
        {
            Song song;

            if (!mSongs.TryGetValue(name, out song))
            {
                // The cache key is the bare name without folder or extension, so calls with the
                // same name share one Song.
                song = Song.FromUri(name, new Uri(GetPath("Songs", name + ".ogg")));
                mSongs[name] = song;
            }

            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(song);
        }

        public static void PauseSong()
        {
            MediaPlayer.Pause();
        }

        public static void ResumeSong()
        {
            MediaPlayer.Resume();
        }

        public static void StopSong()
        {
            MediaPlayer.Stop();
        }

        public static void PlaySound(string name)
        {
            PlaySound(name, false, 1.0f);
        }

        public static void PlaySound(string name, bool isLooping, float volume)
        {
            SoundEffect sound;

            if (!mSounds.TryGetValue(name, out sound))
            {
                sound = SoundEffect.FromFile(GetPath("Sounds", name + ".wav"));
                mSounds[name] = sound;
            }

            // Disposes and drops instances that have finished. The && runs Dispose only for
            // stopped ones, and Dispose returns true so each is removed. A looping sound never
            // stops by itself and stays in the list until StopSounds.
            mPlayingSounds.RemoveAll(instance => instance.State == SoundState.Stopped && Dispose(instance));

            SoundEffectInstance soundInstance = sound.CreateInstance();
            soundInstance.IsLooped = isLooping;
            soundInstance.Volume = volume;
            soundInstance.Play();
            mPlayingSounds.Add(soundInstance);
        }

        private static bool Dispose(SoundEffectInstance soundInstance)
        {
            soundInstance.Dispose();
            return true;
        }

        /// <summary>
        /// Stops every sound that was started here.
        /// </summary>
        public static void StopSounds()
        {
            foreach (SoundEffectInstance soundInstance in mPlayingSounds)
            {
                soundInstance.Stop();
                soundInstance.Dispose();
            }

            // Clearing after disposal keeps disposed instances out of the list that the next
            // PlaySound queries.
            mPlayingSounds.Clear();
        }
    }
}

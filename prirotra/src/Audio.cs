/*
 * Central static audio service for sound effects and music, built on the Microsoft.Xna.Framework
 * audio types and MediaPlayer. Volumes live in four RegFloat settings, where a negative value
 * marks a channel as disabled; every volume or enable setter goes through updateState, which
 * pushes the music volume to MediaPlayer, pauses or resumes the queue and stops effects that were
 * switched off. The nested Component has to be constructed and its LoadContent run before anything
 * plays, because it scans the content folders into the sfx and music dictionaries and can queue
 * all music. Play looks up an asset, honours block times, applies 3D positioning and records the
 * live instance in activeSfx; Component.Update later disposes stopped instances and returns their
 * wrappers to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using prirotra;
using System.IO;
using prirotra.Tools;
using Microsoft.Xna.Framework.Media;

namespace prirotra
{
    public static class Audio
    {
        /// <summary>
        /// The sign of each setting doubles as its on/off flag, so the magnitude survives a mute:
        /// 0.8 becomes -0.8 when disabled and 0.8 again when re-enabled.
        /// </summary>
        static RegFloat masterVolume = new RegFloat("MasterVolume", 1f);
        static RegFloat musicVolume = new RegFloat("MusicVolume", 1f);
        static RegFloat sfxVolume = new RegFloat("SfxVolume", 1f);
        static RegFloat dialogVolume = new RegFloat("DialogVolume", 1f);

        public static bool MasterEnabled
        {
            get { return masterVolume > 0; }
            set { setEnabled(masterVolume, value); }
        }
        public static bool SFXEnabled
        {
            get { return SFXVolume > 0; }
            set { setEnabled(sfxVolume, value); }
        }

        public static bool MusicEnabled
        {
            get { return musicVolume > 0; }
            set { setEnabled(musicVolume, value); }
        }
        /// <summary>
        /// Flips the sign only when it disagrees with the requested state, so repeated calls with
        /// the same value do nothing. A volume of exactly 0 is never flipped, so enabling it leaves
        /// the channel reading as disabled.
        /// </summary>
        static void setEnabled(RegFloat var, bool value)
        {
            if (value && var < 0 || !value && var > 0)
            {
                var.Value *= -1;
                updateState();
            }
        }

        public static float MasterVolume
        {
            get { return masterVolume; }
            set { masterVolume.Value = value; updateState(); } 
        }
        public static float SFXVolume
        {
            get { return sfxVolume; }
            set { sfxVolume.Value = value; updateState(); }
        }
        public static float MusicVolume
        {
            get { return musicVolume; }
            set { musicVolume.Value = value; updateState(); }
        }
        public static float DialogVolume
        {
            get { return dialogVolume; }
            set { dialogVolume.Value = value; updateState(); }
        }

        static Song lastActiveSong;
        /// <summary>
        /// Set to true only by loadSfx when the platform reports no audio hardware; while true, the
        /// music methods and Play return early.
        /// </summary>
        public static bool MissingHardwareDisabled
        {
            get; private set;
        }
        /// <summary>
        /// Called after every volume change so MediaPlayer and live effects follow the settings.
        /// Pausing and resuming are only tried when something is queued.
        /// </summary>
        static void updateState()
        {
            Ward.Watch("Audio Master/SFX/Music/Dialog", MasterVolume + "/" + SFXVolume + "/" + MusicVolume + "/" + DialogVolume, false);
            // A negative (disabled) volume is clamped to 0 by the media player.
            MediaPlayer.Volume = MusicVolume;
            if(MediaPlayer.Queue.Count> 0)
            {
                bool isPlaying = MediaPlayer.State == MediaState.Playing;
                if (isPlaying){
                    if(!MasterEnabled || !MusicEnabled)
                    {
                        MediaPlayer.Pause();
                    }
                }
                // isPlaying was read before any pause above, so a queue that was just paused is
                // not resumed in the same call.
                if (!isPlaying && MusicEnabled && MasterEnabled)
                {
                    MediaPlayer.Resume();
                }
            }
            // Effects are stopped but stay in activeSfx; Component.Update disposes them and
            // returns them to the pool.
            if (!SFXEnabled || !MasterEnabled)
            {
                StopAllSounds();
            }
        }

        /// <summary>
        /// Gate shared by the Music controls; returns true when they should do nothing.
        /// </summary>
        static bool checkMusic()
        {
            if (MissingHardwareDisabled)
            {
                return true;
            }
            return false;
        }
        public static class Music
        {
            public static bool Shuffle
            {
                get { return MediaPlayer.IsShuffled; }
                set { MediaPlayer.IsShuffled = value; }
            }
            public static bool Repeat
            {
                get { return MediaPlayer.IsRepeating; }
                set { MediaPlayer.IsRepeating = value; }
            }
            public static EventVoid OnMusicChanged
            {
                get; set;
            }
            public static void Pause()
            {
                if (checkMusic())
                {
                    return;
                }
                MediaPlayer.Pause();
            }
            public static void Resume()
            {
                if (checkMusic())
                {
                    return;
                }
                MediaPlayer.Resume();
            }
            public static void Stop()
            {
                if (checkMusic())
                {
                    return;
                }
                MediaPlayer.Stop();
            }
            public static void Next()
            {
                if (checkMusic())
                {
                    return;
                }
                MediaPlayer.MoveNext();
            }

            public static void Previous()
            {
                if (checkMusic())
                {
                    return;
                }
                MediaPlayer.MovePrevious();
            }

            public static MediaQueue Queue { get { return MediaPlayer.Queue; } }
            public static TimeSpan Position { get { return MediaPlayer.PlayPosition; } }
            public static MediaState State { get { return MediaPlayer.State; } }

            /// <summary>
            /// MediaQueue's Add is non-public, so it is called through reflection via addQue. This
            /// path skips the hardware check that Que performs.
            /// </summary>
            public static void Enque(Song song)
            {
                addQue.Invoke(MediaPlayer.Queue, new object[] { song });
            }
            /// <summary>
            /// Any state other than Paused, including Stopped, leads to Pause.
            /// </summary>
            public static void PauseToggle()
            {
                if (MediaPlayer.State == MediaState.Paused)
                {
                    Resume();
                }
                else
                {
                    Pause();
                }
            }
            /// <summary>
            /// Rebuilds the queue from every loaded song in dictionary order, then turns on shuffle
            /// and repeat so the order is randomised and loops.
            /// </summary>
            public static void QueAllAndPlay()
            {
                if(MissingHardwareDisabled)
                {
                    return;
                }
                clearQue.Invoke(MediaPlayer.Queue, null);
                // With no songs loaded the queue stays cleared and nothing starts.
                if (music.Count == 0)
                {
                    return;
                }
                foreach (KeyValuePair<string, Song> pair in music)
                {
                    Enque(pair.Value);
                }
                MediaPlayer.IsShuffled = true;
                MediaPlayer.IsRepeating = true;
                // MoveNext is what moves the player onto a song from the freshly built queue.
                MediaPlayer.MoveNext();
            }
            /// <summary>
            /// Unknown names are only logged by Que, so when none match, MoveNext still runs on an
            /// empty queue.
            /// </summary>
            public static void ClearQueAndPlay(params string[] songNames)
            {
                if (MissingHardwareDisabled)
                {
                    return;
                }
                clearQue.Invoke(MediaPlayer.Queue, null);
                foreach (string name in songNames)
                {
                    Que(name);
                }
                MediaPlayer.IsShuffled = true;
                MediaPlayer.IsRepeating = true;
                MediaPlayer.MoveNext();
            }
            /// <summary>
            /// Looks up a song by the key loadMusic built: its path relative to MusicDirectory
            /// without the last four characters, and not lowercased.
            /// </summary>
            public static void Que(string songName)
            {
                if (MissingHardwareDisabled)
                {
                    return;
                }
                Song song;
                if (music.TryGetValue(songName, out song))
                {
                    Enque(song);
                }
                else
                {
                    Logger.Warning(string.Format("Tried to que non-loaded song '{0}'.", songName), Instance);
                }
            }
    
        }
        /// <summary>
        /// Read by Component.LoadContent to decide whether to call Music.QueAllAndPlay once loading
        /// is done.
        /// </summary>
        public static bool QueAllOnStart
        {
            get; set;
        } = true;

        #region sounds
        #region sound classes
        /// <summary>
        /// One logical sound made of one or more variant files; files named like "hit_1" and
        /// "hit_2" in the same folder are gathered under the key "hit".
        /// </summary>
        private class SoundEffectAsset : List<SoundEffect>
        {
            public string Name;
            public string Directory;
            /// <summary>
            /// Each call picks one variant through Rnd.FromList, so repeated plays of the same name
            /// can sound different.
            /// </summary>
            public SoundEffectAssetInstance CreateInstance()
            {
                if (this.Count == 0)
                {
                    return null;
                }
                // The wrapper comes from the shared pool and goes back to it in Component.Update
                // once its sound has stopped.
                var instance = SoundEffectAssetInstance.Pool.Fetch();
                instance.Instance = Rnd.FromList(this).CreateInstance();
                instance.Asset = this;
                return instance;
            }
        }
        /// <summary>
        /// Pairs a live SoundEffectInstance with the asset it came from so Play, IsPlaying and Stop
        /// can find instances by asset or by name.
        /// </summary>
        private class SoundEffectAssetInstance
        {
            public SoundEffectInstance Instance;
            public SoundEffectAsset Asset;
            public static Pool<SoundEffectAssetInstance> Pool = new Pool<SoundEffectAssetInstance>();
        }
        #endregion

        /// <summary>
        /// Set by the Component constructor and passed to Logger as the source of warnings.
        /// </summary>
        public static Component Instance;
        /// <summary>
        /// Keyed by lowercased "directory\name" relative to SFXDirectory, using backslashes, which
        /// is why lookups turn '/' into '\'.
        /// </summary>
        static Dictionary<string, SoundEffectAsset> sfx = new Dictionary<string, SoundEffectAsset>();
        static Dictionary<string, Song> music = new Dictionary<string, Song>();
        /// <summary>
        /// Every instance started by Play, including ones that have stopped but not yet been swept
        /// by Component.Update.
        /// </summary>
        static List<SoundEffectAssetInstance> activeSfx = new List<SoundEffectAssetInstance>();
        /// <summary>
        /// Maps an asset to the time before which Play refuses to start it; expired entries are
        /// only removed when Play checks them.
        /// </summary>
        static Dictionary<SoundEffectAsset, DateTime> sfxBlocks = new Dictionary<SoundEffectAsset, DateTime>();

        public static string SFXDirectory { get; set; } = "Audio";
        public static string MusicDirectory { get; set; } = "Music";

        public static HotKey ToggleSFXHotKey { get; set; } = new HotKey(Keys.LeftControl, Keys.N);
        public static HotKey ToggleMusicHotKey { get; set; } = new HotKey(Keys.LeftControl, Keys.M);
        public static HotKey ToggleAudioHotKey { get; set; } = new HotKey(Keys.LeftControl, Keys.V);

        /// <summary>
        /// Play scales listener and emitter positions by this before Apply3D: the default emitter
        /// at (0,5,0) is treated as (0,1,0).
        /// </summary>
        public static float DistanceMultiplier = 0.2f;

        /// <summary>
        /// The default emitter sits five units along +Y from the listener, which faces +Y, so
        /// default sounds come from straight ahead.
        /// </summary>
        public static AudioListener DefaultListener = new AudioListener
        {
            Forward = new Vector3(0, 1, 0),
        };
        public static AudioEmitter DefaultEmitter = new AudioEmitter
        {
            Position = new Vector3(0, 5, 0),
            Forward = new Vector3(0, -1, 0),
        };

        public static bool MuteNotifications { get; set; } = true;
        public static bool MusicNotifications { get; set; } = false;
        public class Component : GComponent
        {

            /// <summary>
            /// Registers the instance for logging, hooks song changes for the callback and optional
            /// notification, then applies the stored volumes.
            /// </summary>
            public Component(GameBase game) : base(game)
            {
                Instance = this;
                MediaPlayer.ActiveSongChanged += (s, e) => {
                    Music.OnMusicChanged?.Invoke();
                    // The queue check guards reading ActiveSong when nothing is queued.
                    if (MusicNotifications && Music.Queue.Count > 0)
                    {
                        Game.Notify("Music: " + Music.Queue.ActiveSong.Name, true);
                    }
                };
                updateState();
            }
            /// <summary>
            /// The hardware check here only matters when LoadContent runs again; on the first run
            /// the flag is still false until loadSfx sets it.
            /// </summary>
            public override void LoadContent()
            {
                if(MissingHardwareDisabled)
                {
                    return;
                }
                // Effects load first so a missing-hardware flag set by loadSfx makes QueAllAndPlay
                // return early.
                loadSfx();
                loadMusic();
                if (QueAllOnStart)
                {
                    Music.QueAllAndPlay();
                }
                if(!MusicEnabled)
                {
                    Game.Notify(string.Format("Music muted ({0})", ToggleMusicHotKey), false);
                }
                updateState();
                base.LoadContent();
            }
            /// <summary>
            /// Loads every file under MusicDirectory as a Song. A file that fails to load is logged
            /// and skipped, so one bad file does not stop the rest.
            /// </summary>
            void loadMusic()
            {
                try
                {
                    string fullDirectory = Path.Combine(Game.Content.RootDirectory, MusicDirectory);
                    if (!Directory.Exists(fullDirectory))
                    {
                        return;
                    }
                    var musicFiles = Directory.GetFiles(fullDirectory, "*.*", SearchOption.AllDirectories);
                    foreach (var musicFile in musicFiles)
                    {
                        // Example: "Content\Music\calm.xnb" with root "Content" gives loadName
                        // "Music\calm.xnb", relative to the content root.
                        string loadName = musicFile.Substring(Game.Content.RootDirectory.Length + 1);
                        string assetName = musicFile.Substring(fullDirectory.Length + 1);
                        // Dropping four characters assumes a three-letter extension: "calm.xnb"
                        // becomes the key "calm".
                        assetName = assetName.Substring(0, assetName.Length - 4);
                        try
                        {
                            music[assetName] = Game.Content.Load<Song>(loadName);
                        }
                        catch (Exception)
                        {
                            Logger.Warning("Error loading music file (incorrect format?): " + loadName, Instance);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Missing hardware is only logged here; MissingHardwareDisabled is not set.
                    // Any other failure is rethrown.
                    if (e is NoAudioHardwareException)
                    {
                        Logger.Event(string.Format("Warning: {0} exception thrown. Audio disabled.", e.GetType().Name), typeof(Audio), Logger.EventType.Default);
                        return;
                    }
                    else
                    {
                        throw e;
                    }
                }
            }
            /// <summary>
            /// Builds the sfx dictionary from every compiled .xnb under SFXDirectory, merging
            /// underscore-suffixed variants into one asset.
            /// </summary>
            void loadSfx()
            {
                string contentDir = Game.Content.RootDirectory;
                string dir = Path.Combine(contentDir, SFXDirectory);
                if (!Directory.Exists(dir))
                {
                    Logger.Warning("Audio directory doesnt exist (" + dir + ")", this);
                    return;
                }
                string[] _sfx = Directory.GetFiles(dir, "*.xnb", SearchOption.AllDirectories);
                try
                {


                    for (int i = 0; i < _sfx.Length; i++)
                    {

                        string fileName = _sfx[i];
                        fileName = fileName.Substring(0, fileName.Length - 4);
                        fileName = fileName.Remove(0, contentDir.Length + 1);
                        string loadName = fileName;
                        fileName = fileName.Remove(0, SFXDirectory.Length + 1);

                        // Drops a backslash left at the front, so the directory part never begins
                        // with a separator.
                        if (fileName.Substring(0, 1) == "\\")
                        {
                            fileName = fileName.Remove(0, 1);
                        }
                        string directory = "";
                        string name;
                        // Continuing the trace, directory becomes "ui\" and name "click_2"; both
                        // are lowercased so lookups ignore case.
                        if (fileName.Contains('\\'))
                        {
                            int index = fileName.LastIndexOf('\\');
                            directory = fileName.Substring(0, index + 1).ToLower();
                            name = fileName.Substring(index + 1, fileName.Length - index - 1).ToLower();
                        }
                        else
                        {
                            name = fileName.ToLower();
                        }

                        // Only the text before the first underscore is kept, so "click_2" joins an
                        // existing "ui\click" asset when one exists; the first variant seen falls
                        // through and creates it.
                        if (name.Contains('_'))
                        {
                            name = name.Split('_')[0];
                            SoundEffectAsset existing;
                            if (sfx.TryGetValue(directory + name, out existing))
                            {
                                existing.Add(Game.Content.Load<SoundEffect>(loadName));
                                continue;
                            }
                        }

                        SoundEffectAsset sfxFile = new SoundEffectAsset()
                        {
                            Name = name,
                            Directory = directory
                        };

                        sfxFile.Add(Game.Content.Load<SoundEffect>(loadName));
                        // Dictionary.Add throws on a key that already exists, for example a plain
                        // "click" file met after "click_1"; the catch below rethrows that.
                        sfx.Add(directory + name.ToLower(), sfxFile);
                    }
                }
                catch (Exception e)
                {
                    // On missing hardware, effects loaded so far stay in the dictionary but Play
                    // refuses to use them from now on.
                    if (e is NoAudioHardwareException)
                    {
                        Logger.Event(string.Format("Warning: {0} exception thrown. Audio disabled.", e.GetType().Name), typeof(Audio), Logger.EventType.Default);
                        MissingHardwareDisabled = true;
                        return;
                    }
                    else
                    {
                        throw e;
                    }
                }
            }

            /// <summary>
            /// Runs every frame: pins volumes, sweeps finished effects and handles the music
            /// hotkey.
            /// </summary>
            public override void Update(GTime gameTime)
            {
                // Master and SFX volume are forced back to 1 whenever they differ, and that
                // includes the negative values that mark them disabled.
                if(masterVolume != 1 || sfxVolume != 1)
                {
                    masterVolume.Value = 1;
                    sfxVolume.Value = 1;
                    updateState();
                }
                Ward.Watch("MediaPlayer.State", MediaPlayer.State.ToString(), false);
                //we have to dispose.
                for (int i = activeSfx.Count - 1; i >= 0; i--)
                {
                    // Walking backwards keeps RemoveAt from shifting entries that have not been
                    // visited yet.
                    var sfx = activeSfx[i];
                    // An instance counts as finished when it stopped on its own, was stopped
                    // through Stop or StopAllSounds, or was disposed elsewhere; its wrapper goes
                    // back to the pool.
                    if (sfx.Instance.State == SoundState.Stopped || sfx.Instance.IsDisposed)
                    {
                        if (!sfx.Instance.IsDisposed)
                        {
                            sfx.Instance.Dispose();
                        }
                        activeSfx.RemoveAt(i);
                        SoundEffectAssetInstance.Pool.Push(sfx);
                    }
                }

                // Only the music hotkey is checked here; MusicEnabled's setter flips the sign and
                // calls updateState, which pauses or resumes the queue.
                if (ToggleMusicHotKey.Pressed())
                {
                    MusicEnabled = !MusicEnabled;
                    if (!MusicEnabled)
                    {
                        Game.Notify(string.Format("Music muted ({0})", ToggleMusicHotKey), true);
                    }
                    else
                    {
                        Game.Notify(string.Format("Music un-muted ({0})", ToggleMusicHotKey), true);
                    }
                }

                base.Update(gameTime);
            }
      
        }


        /// <summary>
        /// Both are found by name among MediaQueue's non-public instance methods; if no such method
        /// exists the field is null and Enque or the queue clears fail when they invoke it.
        /// </summary>
        static MethodInfo addQue = typeof(MediaQueue).GetMethod("Add", BindingFlags.NonPublic | BindingFlags.Instance);
        static MethodInfo clearQue = typeof(MediaQueue).GetMethod("Clear", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Returns null when effects are disabled, hardware is missing, the name is empty or
        /// unknown, the asset is blocked, or a looping copy is already running. A returned instance
        /// is disposed by Component.Update once it stops.
        /// </summary>
        public static SoundEffectInstance Play(string name, int blockMilliseconds = 0, bool loop = false, AudioListener listener = null, AudioEmitter emitter = null, float volume = 1f)
        {
            if (!SFXEnabled || MissingHardwareDisabled)
            {
                return null;
            }
            if (string.IsNullOrEmpty(name))
            {
                Logger.Event("Tried to play null sound", typeof(Audio), Logger.EventType.Default);
                return null;
            }

            if (listener == null)
            {
                listener = DefaultListener;
            }
            if (emitter == null)
            {
                emitter = DefaultEmitter;
            }
            // Normalises to the lowercase backslash form used as sfx keys, so "UI/Click" finds
            // "ui\click".
            name = name.ToLower().Replace('/', '\\');
            SoundEffectAsset soundEffect;
            if (sfx.TryGetValue(name, out soundEffect))
            {
                {
                    DateTime blockedToDate;
                    // A block that has run out is removed here and the sound plays normally.
                    if (sfxBlocks.TryGetValue(soundEffect, out blockedToDate))
                    {
                        if (blockedToDate > DateTime.Now)
                        {
                            return null;
                        }
                        else
                        {
                            sfxBlocks.Remove(soundEffect);
                        }
                    }
                }

                //if it's looping, we need to check if this song is already playing.
                SoundEffectAssetInstance instance;
                // Any non-stopped instance of this asset, looped or not, prevents a second looping
                // copy.
                if (loop)
                {
                    var existingActives = from r in activeSfx where r.Asset == soundEffect && r.Instance.State != SoundState.Stopped && !r.Instance.IsDisposed select r;
                    if (existingActives.Count() > 0)
                    {
                        return null;
                    }
                }
                // The block starts now, before playing, so calls within the next blockMilliseconds
                // return null.
                if (blockMilliseconds > 0)
                {
                    blockSfx(soundEffect, blockMilliseconds);
                }
                instance = soundEffect.CreateInstance();
                if (listener != null)
                {
                    // The listener and emitter may be the shared defaults, so their positions are
                    // scaled only for Apply3D and then restored; otherwise each call would shrink
                    // them again.
                    Vector3 listenerPosition = listener.Position;
                    Vector3 emitterPosition = emitter.Position;
                    listener.Position *= DistanceMultiplier;
                    emitter.Position *= DistanceMultiplier;
                    instance.Instance.Apply3D(listener, emitter);
                    listener.Position = listenerPosition;
                    emitter.Position = emitterPosition;
                }
                instance.Instance.IsLooped = loop;
                // Only MasterVolume scales the per-call volume: 0.5 with a master of 0.8 plays at
                // 0.4.
                instance.Instance.Volume = volume * MasterVolume;
                instance.Instance.Play();
                activeSfx.Add(instance);
                return instance.Instance;
            }
            else
            {
                Logger.Event("Missing sound: " + name, typeof(Audio), Logger.EventType.Default);
            }
            return null;
        }
        /// <summary>
        /// Matches on the asset's directory plus name, so it also returns true for instances that
        /// stopped but have not been swept by Update yet.
        /// </summary>
        public static bool IsPlaying(string name)
        {
            name = name.ToLower().Replace('/', '\\');
            var existingActives = from r in activeSfx where (r.Asset.Directory + r.Asset.Name).ToLower() == name select r;
            return existingActives.Count() > 0;
        }
        /// <summary>
        /// Blocks an asset without playing it. An empty or unknown name is logged and ignored.
        /// </summary>
        public static void Block(string name, int milliseconds)
        {
            SoundEffectAsset soundEffect;
            if (string.IsNullOrEmpty(name) || !sfx.TryGetValue(name.ToLower().Replace('/', '\\'), out soundEffect))
            {
                Logger.Event("Tried to block null sound", typeof(Audio), Logger.EventType.Default);
                return;
            }
            blockSfx(soundEffect, milliseconds);
        }
        /// <summary>
        /// Overwrites any earlier block for the asset, even a longer one; zero or negative
        /// durations leave the current block as it is.
        /// </summary>
        private static void blockSfx(SoundEffectAsset sfx, int milliseconds)
        {
            if (milliseconds > 0)
            {
                sfxBlocks[sfx] = DateTime.Now + TimeSpan.FromMilliseconds(milliseconds);
            }
        }
        /// <summary>
        /// Stops only the first matching instance in activeSfx and returns true if there was one;
        /// it stays listed until Update removes it.
        /// </summary>
        public static bool Stop(string name)
        {
            name = name.ToLower().Replace('/', '\\');
            var existingActives = from r in activeSfx where (r.Asset.Directory + r.Asset.Name).ToLower() == name select r;
            if (existingActives.Count() > 0)
            {
                existingActives.First().Instance.Stop();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stops every tracked effect; the stopped instances are disposed and pooled on the next
        /// Component.Update.
        /// </summary>
        public static void StopAllSounds()
        {
            foreach (var sfx in activeSfx)
            {
                sfx.Instance.Stop();
            }
        }

        #endregion
    }
}

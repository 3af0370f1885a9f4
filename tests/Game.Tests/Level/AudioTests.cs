/*
 * Tests music and sound effects in a level loaded through LevelWorld, with extra objects built in
 * Load's extras callback. Tracks registers two one-minute clips with the music manager, and
 * MusicZone places trigger zones that switch to a named track. Playing looks for a source on the
 * music manager that is currently playing a given clip. Each test walks player one to the right
 * with Hold until a condition holds, checks the sources and their volumes, and finishes with
 * AssertNoExceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    // Audio
    public class AudioTests : LevelWorld
    {
        /// <summary>
        /// 44100 × 60 samples at 44100 Hz make a 60 s stereo clip, long enough that it never ends
        /// during a test.
        /// </summary>
        private static readonly AudioClip Cave = AudioClip.Create("Cave Theme", 44100 * 60, 2, 44100, false);
        private static readonly AudioClip Forest = AudioClip.Create("Forest Theme", 44100 * 60, 2, 44100, false);

        private static MusicManagerComponent Music
        {
            // Looked up again on every access, so it finds the manager of whichever level is
            // currently loaded.
            get { return UnityEngine.Object.FindObjectOfType<MusicManagerComponent>(); }
        }

        /// <summary>The level's music manager holds the named tracks, as its scene sets them.</summary>
        private static void Tracks()
        {
            // The private tracks list and the nested MusicTrack type are reached through
            // reflection, and new entries are appended to that list.
            IList tracks = (IList)typeof(MusicManagerComponent).GetField("tracks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Music);
            Type trackType = typeof(MusicManagerComponent).GetNestedType("MusicTrack", BindingFlags.NonPublic);
            foreach (AudioClip clip in new[] { Cave, Forest })
            {
                object track = Activator.CreateInstance(trackType);
                // The name drops " Theme": "Cave Theme" becomes "Cave", the name that zones and
                // responders use.
                trackType.GetField("Name").SetValue(track, clip.name.Replace(" Theme", string.Empty));
                trackType.GetField("Clip").SetValue(track, clip);
                tracks.Add(track);
            }
        }

        private static AudioSource Playing(AudioClip clip)
        {
            // Only sources on the music manager's own object are searched, and a source that has
            // stopped counts as not playing.
            return Music.GetComponents<AudioSource>().FirstOrDefault(s => s.clip == clip && s.isPlaying);
        }

        private static void MusicZone(string track, float x)
        {
            GameObject go = Place(track + " Zone", x, 1f);
            Box(go, 2f, 4f);
            NewZone(go);
            MusicZone zone = go.AddComponent<MusicZone>();
            Serialized.Set(zone, "musicTrackName", track);
            // The 0.5 s fade-in is what the 40-frame waits below allow for.
            Serialized.Set(zone, "fadeInTime", 0.5f);
        }

        [Fact]
        public void WalkingIntoMusicZonesCrossFadesTheirTracks()
        {
            TestWorld.Fresh();
            Load(extras: () =>
            {
                Tracks();
                MusicZone("Cave", 3f);
                MusicZone("Forest", 7f);
            });
            // The configured music volume is the level a track must reach once its fade-in ends.
            float volume = CustomQuality.Instance.MusicVolume;
            Assert.Null(Playing(Cave));

            Hold(KeyCode.RightArrow, 60, () => Playing(Cave) != null);
            AudioSource cave = Playing(Cave);
            Assert.NotNull(cave);
            EngineLoop.Step(40);
            Assert.Equal(volume, cave.volume, 3);

            Hold(KeyCode.RightArrow, 60, () => Playing(Forest) != null);
            AudioSource forest = Playing(Forest);
            Assert.NotNull(forest);
            // Right after Forest starts, Cave is still audible, so the switch is a cross-fade and
            // not a cut. Forty frames later Cave has stopped and Forest is at full volume.
            Assert.True(cave.volume > 0f);
            EngineLoop.Step(40);
            Assert.False(cave.isPlaying);
            Assert.Equal(volume, forest.volume, 3);
            AssertNoExceptions();
        }

        [Fact]
        public void AOneShotSoundPlaysNearTheCameraOnlyAndItsSourceIsReused()
        {
            TestWorld.Fresh();
            Load();
            // 22050 samples at 44100 Hz make a 0.5 s mono clip.
            AudioClip thud = AudioClip.Create("Thud", 22050, 1, 44100, false);
            Vector3 camera = Camera.main.transform.position;
            // A point 250 units from the camera gets no source, and neither does a volume of 0.
            Assert.Null(AudioUtilities.PlayClipAtPoint(thud, camera + new Vector3(250f, 0f, 0f)));
            Assert.Null(AudioUtilities.PlayClipAtPoint(thud, camera, 0f));

            // Volume 0.5 is scaled by the effects volume, and the last argument gives a fully 3D
            // source, with spatialBlend 1. The source is moved to the camera's z.
            AudioSource first = AudioUtilities.PlayClipAtPoint(thud, camera + new Vector3(3f, 1f, 5f), 0.5f, true);
            Assert.True(first.isPlaying);
            Assert.Equal(0.5f * CustomQuality.Instance.EffectsVolume, first.volume, 3);
            Assert.Equal(1f, first.spatialBlend);
            Assert.Equal(camera.z, first.transform.position.z);
            EngineLoop.Step(35);
            // Thirty-five frames cover the 0.5 s clip, after which the source's object has been
            // deactivated.
            Assert.False(first.gameObject.activeSelf);
            AudioSource second = AudioUtilities.PlayClipAtPoint(thud, camera);
            // The next call reuses that same source, now as a 2D source with spatialBlend 0.
            Assert.Same(first, second);
            Assert.Equal(0f, second.spatialBlend);
            AssertNoExceptions();
        }

        [Fact]
        public void SoundRespondersPlayOnTheirEventAndAStopTriggerSilencesTheMusic()
        {
            TestWorld.Fresh();
            AudioClip chime = AudioClip.Create("Chime", 44100, 1, 44100, false);
            Load(extras: () =>
            {
                Tracks();
                GameObject go = Place("Chime Zone", 3f, 1f);
                Box(go, 1f, 2f, true);
                AreaTriggerComponent area = go.AddComponent<AreaTriggerComponent>();
                PlayRandomSoundEventResponder sound = ScriptableObject.CreateInstance<PlayRandomSoundEventResponder>();
                Serialized.Set(sound, "soundsToPlay", new List<AudioClip> { chime });
                PlayMusicTrackEventResponder music = ScriptableObject.CreateInstance<PlayMusicTrackEventResponder>();
                Serialized.Set(music, "musicTrackName", "Forest");
                // Both responders answer the same TriggerEnterEvent, so entering the zone plays
                // the chime and also starts Forest.
                Serialized.Set(go.AddComponent<EventResponseManager>(), "responses", new List<EventResponseWrapper>
                {
                    new EventResponseWrapper(area, "TriggerEnterEvent", sound),
                    new EventResponseWrapper(area, "TriggerEnterEvent", music),
                });

                // The quiet zone at x 8 stops the music when player one enters its trigger.
                GameObject quiet = Place("Quiet Zone", 8f, 1f);
                Box(quiet, 1f, 2f, true);
                StopMusicEventTrigger stop = quiet.AddComponent<StopMusicEventTrigger>();
                stop.Behaviour = quiet.AddComponent<AreaTriggerComponent>();
                stop.EventName = "TriggerEnterEvent";
            });

            Hold(KeyCode.RightArrow, 60, () => Playing(Forest) != null);
            Assert.NotNull(Playing(Forest));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == chime && s.isPlaying);

            // Forest stops only after player one has passed x 7, on reaching the quiet zone.
            Hold(KeyCode.RightArrow, 60, () => Playing(Forest) == null);
            Assert.Null(Playing(Forest));
            Assert.True(One.Transform.position.x > 7f);
            AssertNoExceptions();
        }
    }
}

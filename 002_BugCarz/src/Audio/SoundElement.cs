/*
 * Plays a list of named cues in order through a sound manager. It alternates between two cue
 * slots, so a waiting cue starts as soon as the other one stops. AddTrack fills the list and Play
 * fetches cues for the current and following track. Update, called every frame, pushes Volume and
 * Pitch to both cues, starts the waiting cue and advances the track index. Stop halts both cues
 * and fetches them again, so playback can resume from the current track.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace BugCarz.Audio
{
    public class SoundElement
    {
        public string name { get; set; }
        public SoundManager sm { get; private set; }
        public float Volume { get; set; }
        public int Pitch { get; set; }
        public bool IsRunning { get; set; }

        public List<string> Tracks { get; private set; }
        public int CurrentTrack { get; private set; }
        public Cue CurrentCue { get; private set; }
        public Cue NextCue { get; private set; }
        public bool IsCurrent { get; set; }
        public bool isRepeatable { get; set; }
        public bool getNextTrack { get; set; }

        /// <summary>
        /// When addToPool is set, the element registers itself with the sound manager. Volume and
        /// Pitch are stored here and sent to the cues on each Update.
        /// </summary>
        public SoundElement(string name, SoundManager sm, bool addToPool, bool isRepeatable, int Volume, int Pitch)
        {
            this.name = name;
            CurrentTrack = 0;
            this.sm = sm;
            Tracks = new List<string>();
            this.isRepeatable = isRepeatable;
            this.Volume = Volume;
            this.Pitch = Pitch;
            if (addToPool)
                sm.AddElement(this);

        }

        /// <summary>
        /// CurrentCue follows the most recently added track until Play or Stop fetches the cues
        /// again.
        /// </summary>
        public void AddTrack(string newCue)
        {
            Tracks.Add(newCue);
            CurrentCue = sm.GetCue(newCue);
        }

        /// <summary>
        /// Any out-of-range index falls back to 0, and so does every index while the list is empty.
        /// </summary>
        public void SetCurrentTrack(int CurrentTrack)
        {
            if (CurrentTrack < 0 || CurrentTrack >= Tracks.Count)
                CurrentTrack = 0;
            this.CurrentTrack = CurrentTrack;
        }

        /// <summary>
        /// Wraps past the end: with 3 tracks, index 2 yields 0.
        /// </summary>
        private int GetNextTrack()
        {
            int nextTrack = CurrentTrack + 1;
            if (nextTrack > Tracks.Count - 1)
                nextTrack = 0;
            return nextTrack;
        }

        /// <summary>
        /// Only fetches cues and does not start playback. The next Update starts CurrentCue,
        /// because NextCue is not playing yet. Throws if the track list is empty.
        /// </summary>
        public void Play()
        {
            IsRunning = true;
            IsCurrent = true;
            CurrentCue = sm.GetCue(Tracks[CurrentTrack]);
            NextCue = sm.GetCue(Tracks[GetNextTrack()]);
        }

        /// <summary>
        /// Throws if no track has been added yet, because the current cue is still null. Before the
        /// first Play there is no next cue to stop.
        /// </summary>
        public void Stop()
        {
            if (CurrentCue.IsPlaying)
                CurrentCue.Stop(AudioStopOptions.Immediate);
            if (NextCue != null && NextCue.IsPlaying)
                NextCue.Stop(AudioStopOptions.Immediate);
            IsRunning = false;
            IsCurrent = true;
            CurrentCue = sm.GetCue(Tracks[CurrentTrack]);
            NextCue = sm.GetCue(Tracks[GetNextTrack()]);
        }

        /// <summary>
        /// IsCurrent tells which slot waits to play. When it is true, CurrentCue starts once
        /// NextCue has stopped. When it is false, NextCue starts once CurrentCue has stopped. After
        /// each start the index advances, and the idle slot is refilled with the new track while
        /// the other slot plays. With one track, index 0 becomes 1, wraps back to 0, and the same
        /// cue name fills both slots in turn.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (Tracks.Count > 0 && IsRunning)
            {
                CurrentCue.SetVariable("CustomVolume", Volume);
                CurrentCue.SetVariable("CustomPitch", Pitch);
                NextCue.SetVariable("CustomVolume", Volume);
                NextCue.SetVariable("CustomPitch", Pitch);

                if (IsCurrent)
                {
                    if (!NextCue.IsPlaying) //It has stopped playing the clip, bring in the next one.
                    {CurrentCue.Play();
                        getNextTrack = true;
                    }
                    
                }
                else
                {
                    if (!CurrentCue.IsPlaying)
                    {
                        NextCue.Play();
                        getNextTrack = true;
                    }
                }

                if (getNextTrack == true)
                {
                    //Get the Next Track.
                    CurrentTrack++;
                    // Wrapping past the last track ends playback here unless the element is
                    // repeatable.
                    if (CurrentTrack > Tracks.Count - 1)//Wrap around.
                    {
                        CurrentTrack = 0;
                        //Not Repeatable, then we need to stop it here.
                        if (!isRepeatable)
                            IsRunning = false;
                    }
                    getNextTrack = false;
                }



                if (CurrentCue.IsPlaying && IsCurrent)
                {
                    NextCue = sm.GetCue(Tracks[CurrentTrack]);
                    IsCurrent = false;
                }



                if (NextCue.IsPlaying && !IsCurrent)
                {
                    CurrentCue = sm.GetCue(Tracks[CurrentTrack]);
                    IsCurrent = true;
                }

            }



        }
    }
}

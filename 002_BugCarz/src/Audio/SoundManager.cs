using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;

namespace BugCarz.Audio
{
    /// <summary>
    /// Plays the cues of the game's XACT banks and keeps the shared sound elements by name.
    /// </summary>
    public class SoundManager
    {
        private AudioEngine _audioEngine;
        private WaveBank _waveBank;
        private SoundBank _soundBank;
        private List<SoundElement> _elements = new List<SoundElement>();

        /// <summary>
        /// Loads Sounds.xgs, Waves.xwb and Sounds.xsb from the folder.
        /// </summary>
        public SoundManager(string folder)
        {
            _audioEngine = new AudioEngine(Path.Combine(folder, "Sounds.xgs"));
            _waveBank = new WaveBank(_audioEngine, Path.Combine(folder, "Waves.xwb"));
            _soundBank = new SoundBank(_audioEngine, Path.Combine(folder, "Sounds.xsb"));
        }

        /// <summary>
        /// A new cue of the sound bank, ready to play.
        /// </summary>
        public Cue GetCue(string name)
        {
            return _soundBank.GetCue(name);
        }

        public void AddElement(SoundElement element)
        {
            _elements.Add(element);
        }

        /// <summary>
        /// The first element with the name, or null.
        /// </summary>
        public SoundElement getElement(string name)
        {
            return _elements.Find(e => e.name == name);
        }

        public List<SoundElement> getElements()
        {
            return _elements;
        }

        /// <summary>
        /// Lets the audio engine apply cue variables and finish cues; call it every frame.
        /// </summary>
        public void Update()
        {
            _audioEngine.Update();
        }
    }
}

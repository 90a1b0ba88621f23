/*
 * Takes per-frame snapshots of keyboard, mouse and four gamepads into static state shared by every
 * instance. Update must run once per frame before the state is read: it moves the current snapshot
 * into the previous one and then polls the devices. Comparing GetState with GetPreviousState shows
 * what changed between frames. Load and Save persist any IInputMapping as XML.
 */
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bismuth.Framework.Input
{
    public class InputManager
    {
        /// <summary>
        /// Static, so every InputManager instance and every caller of the static getters sees the
        /// same two snapshots.
        /// </summary>
        private static InputState _state;
        private static InputState _previousState;

        public static InputState GetState()
        {
            return _state;
        }

        public static InputState GetPreviousState()
        {
            return _previousState;
        }

        /// <summary>
        /// Allows the component to update itself.
        /// </summary>
        /// <param name="gameTime">The time passed since the last call.</param>
        public virtual void Update(GameTime gameTime)
        {
            // InputState is a struct, so this assignment copies the whole snapshot, and the
            // polling below cannot alter the previous frame's values.
            _previousState = _state;

            _state.KeyboardState = Keyboard.GetState();
            _state.MouseState = Mouse.GetState();
            _state.GamePadState1 = GamePad.GetState(PlayerIndex.One);
            _state.GamePadState2 = GamePad.GetState(PlayerIndex.Two);
            _state.GamePadState3 = GamePad.GetState(PlayerIndex.Three);
            _state.GamePadState4 = GamePad.GetState(PlayerIndex.Four);
        }

        /// <summary>
        /// Opens with default read/write access, so a missing file is created, and an empty file
        /// yields a new T instead of being deserialized.
        /// </summary>
        public T Load<T>(string filename) where T : IInputMapping, new()
        {
            T result;

            using var stream = new FileStream(filename, FileMode.OpenOrCreate);

            if (stream.Length == 0)
                result = new T();
            else
            {
                var serializer = new XmlSerializer(typeof(T));

                result = (T)serializer.Deserialize(stream);
            }

            stream.Close();

            return result;
        }

        public void Save(IInputMapping inputMapping, string filename)
        {
            using var stream = new FileStream(filename, FileMode.Create);

            // Built from the runtime type, so the members of a derived mapping class are written
            // too.
            var serializer = new XmlSerializer(inputMapping.GetType());

            serializer.Serialize(stream, inputMapping);

            stream.Flush();
            stream.Close();
        }
    }
}

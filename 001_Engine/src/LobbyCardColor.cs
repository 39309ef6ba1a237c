/*
 * Stores one machine's lobby card colour as a packed RGBA integer and exposes each channel as a
 * fraction from 0 to 1.
 */
namespace Engine
{
    public class LobbyCardColor
    {
        private string _machineName;
        private uint _colorRGBA;

        public LobbyCardColor()
        {
        }

        public string MachineName
        {
            get => _machineName;

            set => _machineName = value;
        }

        public uint ColorRGBA
        {
            get => _colorRGBA;

            set => _colorRGBA = value;
        }

        /// <summary>
        /// Red sits in the top byte and alpha in the lowest. For example, 0xFF8000FF gives red 1,
        /// green about 0.502 (128/255), blue 0 and alpha 1.
        /// </summary>
        public float RedPercent
        {
            get
            {
                return (float)((ColorRGBA >> 24) & 0xff) / 255.0f;
            }
        }

        public float GreenPercent
        {
            get
            {
                return (float)((ColorRGBA >> 16) & 0xff) / 255.0f;
            }
        }

        public float BluePercent
        {
            get
            {
                return (float)((ColorRGBA >> 8) & 0xff) / 255.0f;
            }
        }

        public float AlphaPercent
        {
            get
            {
                return (float)((ColorRGBA >> 0) & 0xff) / 255.0f;
            }
        }
    }
}

/*
 * Plain settable record for one lobby entry, holding its Index, Filename, the IsRemote and
 * ScaleBackground flags, and a Version number, with no logic or validation.
 */
using System;

namespace Engine
{
    public class LobbyConfig
    {
        private int _index;
        private string _filename;
        /// <summary>
        /// IsRemote and ScaleBackground both start false, and Version starts at 0 until assigned.
        /// </summary>
        private bool _isRemote;
        private bool _scaleBackground;
        private int _version;

        public LobbyConfig()
        {
        }

        public int Index
        {
            get => _index;

            set => _index = value;
        }

        public string Filename
        {
            get => _filename;

            set => _filename = value;
        }

        public bool IsRemote
        {
            get => _isRemote;

            set => _isRemote = value;
        }

        public bool ScaleBackground
        {
            get => _scaleBackground;

            set => _scaleBackground = value;
        }

        public int Version
        {
            get => _version;

            set => _version = value;
        }
    }
}

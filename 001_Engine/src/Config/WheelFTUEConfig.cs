/*
 * Describes one scripted wheel entry as a WheelFTUEType, an attempt number and a result string,
 * all settable.
 */
using System;

namespace Engine.Config
{
    public class WheelFTUEConfig
    {
        WheelFTUEType _Type;
        int _attempt;
        string _result;

        public WheelFTUEConfig() { }

        public WheelFTUEType Type { get { return _Type; } set { _Type = value; } }
        public int Attempt { get { return _attempt; } set { _attempt = value; } }
        public string Result { get { return _result; } set { _result = value; } }
    }
}

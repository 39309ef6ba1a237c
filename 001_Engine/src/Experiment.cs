using System;

namespace Engine
{
    public class Experiment
    {
        public Experiment() { }

        public string Name { get; set; }           // gftue, promo, machine, alt, etc
        public string Type { get; set; }           // sequential, hash
        public int Value { get; set; }             // The current int value for the experiment
        public string Salt { get; set; }           // Used to generate a hashed number
    }
}

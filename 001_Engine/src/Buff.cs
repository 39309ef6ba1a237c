/*
 * Base state for a buff: an active flag, optional targeting by machine or machine type, a
 * destroy-when-inactive flag and an animation flag.
 */
namespace Engine
{
    public class Buff
    {
        private bool active;
        private string targetMachine;
        private string targetMachineType;
        private bool destroyWhenInactive;
        private bool animated;

        public Buff()
        {
            this.Animated = false;
        }

        public bool Active
        {
            get => active;
            set => active = value;
        }
        
        public string TargetMachine
        {
            get => targetMachine;
            set => targetMachine = value;
        }

        public string TargetMachineType
        {
            get => targetMachineType;
            set => targetMachineType = value;
        }

        /// <summary>
        /// Null and empty both count as untargeted. This check and the machine-type check are
        /// independent, so a buff can be both machine- and type-specific.
        /// </summary>
        public bool IsMachineSpecific()
        {
            return !string.IsNullOrEmpty(this.TargetMachine);
        }

        public bool IsMachineTypeSpecific()
        {
            return !string.IsNullOrEmpty(this.TargetMachineType);
        }

        public bool DestroyWhenInactive
        {
            get => destroyWhenInactive;
            set => destroyWhenInactive = value;
        }

        public bool Animated
        {
            get => animated;
            set => animated = value;
        }
    }
}

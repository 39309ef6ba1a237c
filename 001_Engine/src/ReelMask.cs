/*
 * A list of booleans with no members beyond List<bool>.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class ReelMask : List<Boolean>
    {
        public ReelMask() : base()
        {

        }
    }
}

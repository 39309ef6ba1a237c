/*
 * Declares an empty BelveTec class with no members or behavior.
 */
using UnityEngine;

namespace BelveTec
{
    public class RPCloud
    {
    }
}

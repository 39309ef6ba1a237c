/*
 * Sound channels a setting can target: All, Music or Sfx.
 */
using UnityEngine;

public enum SoundType
{
    All,
    Music,
    Sfx
}

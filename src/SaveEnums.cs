using UnityEngine;

/// <summary>
/// Bit flags, one per altar corner; all is 15.
/// </summary>
[System.FlagsAttribute]
public enum GooAltarProgress{
  none = 0,
  tl = 1,
  tr = 1 << 1,
  br = 1 << 2,
  bl = 1 << 3,
  all = tl | tr | br | bl
}

[System.FlagsAttribute]
public enum CrystalAltarProgress{
  none = 0,
  tl = 1,
  tr = 1 << 1,
  br = 1 << 2,
  bl = 1 << 3,
  all = tl | tr | br | bl
}

[System.FlagsAttribute]
public enum MillAltarProgress{
  none = 0,
  tl = 1,
  tr = 1 << 1,
  br = 1 << 2,
  bl = 1 << 3,
  all = tl | tr | br | bl
}

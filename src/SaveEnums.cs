/*
 * Bit flags for saved progress: four corner flags per altar type and five unlockable characters,
 * plus three paintings; altars and paintings each have an all mask, and values combine and test
 * with bitwise operations.
 */
using UnityEngine;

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

[System.FlagsAttribute]
public enum Unlocks{
  none = 0,
  kid = 1,
  duck = 1 << 1,
  spheroid = 1 << 2,
  lantern = 1 << 3,
  house = 1 << 4
}

[System.FlagsAttribute]
public enum PaintingProgress{
  none = 0,
  cat = 1,
  cactus = 1 << 1,
  couple = 1 << 2,
  all = cat | cactus | couple
}

// YZDebug is in namespace YZDedug, which most files use without naming it.
global using YZDedug;
// Extends (and the game's other SYNEVAN helpers) are called unqualified from files without `using SYNEVAN`.
global using SYNEVAN;

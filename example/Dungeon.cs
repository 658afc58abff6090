using UnityEngine;

public static partial class Prefabs
{
    static void BuildDungeon()
    {
    }
}

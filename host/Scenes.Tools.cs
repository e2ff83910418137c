// Scene table: ToolScene, a small extra scene for the game's stand-alone test scripts that no scene of the game
// loads (DBManagerScript, DownloadManagerScript, SetPasCallTestScript, MeshCombineTest, QuadCombineScript, FadeInText,
// FadeOutText), and
// the effect scripts that no prefab the game loads fits (RotateSlashEffect, SpearRotateScript, ScrewScript).
// Reached with the host command `scene ToolScene`.
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    static void ToolScene()
    {
        Camera("Main Camera", new Vector3(0, 10, -10));
        Obj("DBManager").AddComponent<DBManagerScript>();
        Obj("DownloadManager").AddComponent<DownloadManagerScript>();
        Obj("SetPasCallTest").AddComponent<SetPasCallTestScript>();
        CombineTiles<MeshCombineTest>("MeshCombineTest", "Tile", new Vector3(0, 0, 0));
        CombineTiles<QuadCombineScript>("QuadCombine", "Quad", new Vector3(0, 0, 20));
        var slash = Obj("SlashEffect", new Vector3(0, 1, 0));
        slash.AddComponent<Animator>().controllerName = "SlashEffect";
        slash.AddComponent<RotateSlashEffect>();
        Obj("SpearEffect", new Vector3(-3, 1, 0)).AddComponent<SpearRotateScript>();
        Obj("ScrewEffect", new Vector3(3, 1, 0)).AddComponent<ScrewScript>();

        var panel = Canvas();
        UI("FadeInText", panel, "FADE IN").AddComponent<FadeInText>();
        UI("FadeOutText", panel, "FADE OUT").AddComponent<FadeOutText>();
    }

    // MeshCombineTest packs its grandchildren (static tiles, two textures) into one atlas and one mesh;
    // QuadCombineScript merges them into one mesh.
    static void CombineTiles<T>(string name, string tileName, Vector3 at) where T : Component
    {
        var root = Obj(name);
        root.AddComponent<MeshFilter>();
        root.AddComponent<MeshRenderer>();
        root.AddComponent<T>();
        var textures = new[] { new Texture2D(32, 32) { name = "tileA" }, new Texture2D(32, 32) { name = "tileB" } };
        for (int g = 0; g < 2; g++)
        {
            var group = Obj(tileName + "s" + (g + 1), root.transform);
            for (int i = 0; i < 3; i++)
            {
                var tile = Obj(tileName + (g + 1) + "_" + (i + 1), group.transform);
                tile.transform.position = at + new Vector3(i * 4f, 0, g * 4f);
                tile.isStatic = true;
                tile.AddComponent<MeshFilter>().mesh = Quad();
                tile.AddComponent<MeshRenderer>().material = new Material { mainTexture = textures[(g + i) % 2] };
            }
        }
    }

    static Mesh Quad()
    {
        return new Mesh
        {
            name = "Quad",
            vertices = new[] { new Vector3(-2, 0, -2), new Vector3(2, 0, -2), new Vector3(-2, 0, 2), new Vector3(2, 0, 2) },
            uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
            triangles = new[] { 0, 2, 1, 2, 3, 1 },
        };
    }
}

/*
 * Spawns NumberOfNPC objects at the world origin when the scene starts, each showing a yellow "@"
 * at font size 96. SpawnType picks the text component: 0 uses TextMeshPro, and every other value
 * uses the built-in TextMesh with TheFont. All objects share the same position, so they draw on
 * top of each other.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;

        private void Awake ()
        {
        }

        private void Start()
        {
            for (int i = 0; i < NumberOfNPC; i++)
            {
                // Only the exact value 0 takes this branch, so 1, -1 or 5 all fall through to
                // TextMesh.
                if (SpawnType == 0)
                {
                    GameObject empty_GO = new GameObject();
                    empty_GO.transform.position = new Vector3(0f, 0f, 0f);

                    // TextMeshPro
                    TextMeshPro textMeshPro = empty_GO.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;
                    textMeshPro.text = "@";
                    // Opaque yellow: full red and green, no blue, alpha 255.
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject empty_GO = new GameObject();
                    empty_GO.transform.position = new Vector3(0f, 0f, 0f);

                    // Text Mesh
                    TextMesh textMesh = empty_GO.AddComponent<TextMesh>();
                    // TheFont is dereferenced here, so it must be assigned before Start runs. The
                    // renderer gets the font's material so the glyphs draw with the font's
                    // texture.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";
                }

            }
        }
    }
}

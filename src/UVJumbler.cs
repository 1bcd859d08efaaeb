/*
 * Offsets this renderer's main texture to a random cell of a swaps.x by swaps.y grid; e.g. (4, 2)
 * gives x in quarters and y in halves.
 */
using UnityEngine;

public class UVJumbler : MonoBehaviour
{

    Renderer rend;
    public Vector2Int swaps;

    void Start()
    {
        rend = GetComponent<Renderer>();
        rend.material.SetTextureOffset("_MainTex", new Vector2((float)Random.Range(0, swaps.x) / swaps.x, (float)Random.Range(0, swaps.y) / swaps.y));
    }

}

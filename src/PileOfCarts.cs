/*
 * At start, spawns a random stack of minCarts to maxCarts cart prefabs above this object, each
 * turned by up to jiggle degrees around up.
 */
using UnityEngine;

public class PileOfCarts : MonoBehaviour // hah... "WOW"... AYO???
{
    public float baseOffset;
    public float verticalSeparation = 0.1f;
    public float jiggle;
    public int minCarts;
    public int maxCarts = 4;
    public GameObject[] cartPrefabs;

    void Start()
    {
        // The int form of Random.Range excludes its upper bound, hence the +1: 0 and 4 give 0 to 4
        // carts.
        var towerHeight = Random.Range(minCarts, maxCarts + 1);
        for(int i = 0; i < towerHeight; i++)
        {
            var which = Random.Range(0, cartPrefabs.Length);
            // Cart i sits baseOffset + i × verticalSeparation above this object.
            GameObject.Instantiate(cartPrefabs[which], transform.position + (baseOffset + verticalSeparation * i) * Vector3.up, Quaternion.AngleAxis(Random.Range(-jiggle, jiggle), Vector3.up));
        }
    }
}

/*
 * Scatters PrefabNum randomly picked prefabs over a square area at height PosY on awake, each
 * turned to a random yaw.
 */
using UnityEngine;

public class InitDemo_1 : MonoBehaviour 
{
    public GameObject[] Prefabs;
    public int PrefabNum;
    public float PosY;

    private void Awake()
    {
        GenerateLevel();
    }

    private void GenerateLevel()
    {
        for (int i = 0; i < PrefabNum; ++i)
        {
            var pos = new Vector3(Random.Range(70f, 930f), PosY, Random.Range(70f, 930f));
            // Integer Random.Range excludes its upper bound, so the index stays below
            // Prefabs.Length.
            var go = Instantiate(Prefabs[Random.Range(0,Prefabs.Length)], pos, Quaternion.identity);
            go.transform.Rotate(Vector3.up, Random.Range(0f, 360f));
        }
    }
}

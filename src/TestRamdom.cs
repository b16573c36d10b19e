using System.Collections.Generic;
using UnityEngine;

public class TestRamdom : MonoBehaviour
{
    public List<GameObject> BlockX1;
    public List<GameObject> BlockX2;
    public List<GameObject> BlockX3;
    public List<GameObject> BlockX6;
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Rebuilds the children as a random row of blocks at least 24 units long, one unit being 6
    /// along Z.
    /// </summary>
    private void random()
    {
        int num = 24;
        string show = string.Empty;
        float Vector3Z_Block = -24;

        // Destroy runs at frame end, so removing children inside this loop does not break it.
        foreach (Transform item in transform)
        {
            Destroy(item.gameObject);
        }

        while (num > 0)
        {
            // Gives 1 to 6. Mapping 4 and 5 to 1 makes length 1 come up half the time.
            int a = Random.Range(1, 7);
            if (a >= 7)
                a = 6;
            if (a == 5)
                a = 1;
            if (a == 4)
                a = 1;
            show += a + " ";
            // The last block may overshoot; a 6 with 2 left ends at 28 units.
            num -= a;
            int b = 0;
            if (a == 1)
            {
                // Each list must be non-empty whenever its length is rolled.
                b = Random.Range(0, BlockX1.Count);
                Instantiate(BlockX1[b], new Vector3(0, 0, Vector3Z_Block), Quaternion.identity, this.transform);
                Vector3Z_Block += 6;
            }
            else if (a == 2)
            {
                b = Random.Range(0, BlockX2.Count);
                Instantiate(BlockX2[b], new Vector3(0, 0, Vector3Z_Block), Quaternion.identity, this.transform);
                Vector3Z_Block += 12;
            }
            else if (a == 3)
            {
                b = Random.Range(0, BlockX3.Count);
                Instantiate(BlockX3[b], new Vector3(0, 0, Vector3Z_Block), Quaternion.identity, this.transform);
                Vector3Z_Block += 18;
            }
            else if (a == 6)
            {
                b = Random.Range(0, BlockX6.Count);
                Instantiate(BlockX6[b], new Vector3(0, 0, Vector3Z_Block), Quaternion.identity, this.transform);
                Vector3Z_Block += 36;
            }
        }
        print(show);
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(50, 50, 300, 100), "Random"))
        {
            random();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Rebuilds a random row of blocks under this object when the on-screen button is pressed. The
 * random method clears old children, then draws lengths until 24 units are used, placing a prefab
 * from the matching list along z and printing the sequence.
 */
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
    /// Each length unit advances z by 6, starting at -24; for example lengths 6 then 1 place blocks
    /// at -24 and 12.
    /// </summary>
    private void random()
    {
        int lengthLeft = 24;
        string show = string.Empty;
        float blockZ = -24;

        foreach (Transform item in transform)
        {
            Destroy(item.gameObject);
        }

        while (lengthLeft > 0)
        {
            // Draws 1 to 6; 4 and 5 fold into 1, so length 1 comes up half the time and 2, 3 and 6
            // each a sixth.
            int blockLength = Random.Range(1, 7);
            if (blockLength >= 7)
                blockLength = 6;
            if (blockLength == 5)
                blockLength = 1;
            if (blockLength == 4)
                blockLength = 1;
            show += blockLength + " ";
            // The last draw can exceed what is left, so lengthLeft may end below zero and the row
            // run past 24 units.
            lengthLeft -= blockLength;
            int blockIndex = 0;
            if (blockLength == 1)
            {
                // The matching list must hold at least one prefab, or indexing it fails.
                blockIndex = Random.Range(0, BlockX1.Count);
                Instantiate(BlockX1[blockIndex], new Vector3(0, 0, blockZ), Quaternion.identity, this.transform);
                blockZ += 6;
            }
            else if (blockLength == 2)
            {
                blockIndex = Random.Range(0, BlockX2.Count);
                Instantiate(BlockX2[blockIndex], new Vector3(0, 0, blockZ), Quaternion.identity, this.transform);
                blockZ += 12;
            }
            else if (blockLength == 3)
            {
                blockIndex = Random.Range(0, BlockX3.Count);
                Instantiate(BlockX3[blockIndex], new Vector3(0, 0, blockZ), Quaternion.identity, this.transform);
                blockZ += 18;
            }
            else if (blockLength == 6)
            {
                blockIndex = Random.Range(0, BlockX6.Count);
                Instantiate(BlockX6[blockIndex], new Vector3(0, 0, blockZ), Quaternion.identity, this.transform);
                blockZ += 36;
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

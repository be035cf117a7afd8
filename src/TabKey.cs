/*
 * Each Tab press advances currenttab, wrapping to 0, and sends functionName to that target with
 * this object as the argument. The first press goes to target[1], so with three targets the order
 * is 1, 2, 0.
 */
using UnityEngine;

public class TabKey : MonoBehaviour
{
    public GameObject[] target;
    public string functionName;
    public int currenttab = 0;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            currenttab++;
            if (currenttab >= target.Length)
                currenttab = 0;

            target[currenttab].SendMessage(functionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}

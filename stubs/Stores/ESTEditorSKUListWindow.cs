// Stand-in for the Stores editor extension's SKU list window: prints that it was opened.
using UnityEngine;

namespace Stores
{
    public class ESTEditorSKUListWindow
    {
        public static void ShowWindow()
        {
            Debug.Log("[Stores] SKU list window opened");
        }
    }
}

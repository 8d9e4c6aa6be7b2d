using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    // Gives the game's scripts the text and colour of the UI Text on this object.
    public class TextAdapter : MonoBehaviour
    {
        public string text
        {
            get { return GetComponent<Text>().text; }
            set { GetComponent<Text>().text = value; }
        }

        public Color color
        {
            get { return GetComponent<Text>().color; }
            set { GetComponent<Text>().color = value; }
        }
    }
}

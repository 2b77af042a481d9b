// Stand-in for the NGUI plug-in: the widgets whose members the launcher scene sets. Nothing is
// drawn; the host reads what they hold.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UI2DSprite : UIWidget
{
    public float fillAmount = 0;
}

public class UITextList : MonoBehaviour
{
    public readonly List<string> lines = new List<string>();

    public void Add(string text)
    {
        lines.Add(text);
    }

    /// <summary>
    /// Adds the text to the end of the last line.
    /// </summary>
    public void AppendText(string text)
    {
        lines[lines.Count - 1] += text;
    }

    /// <summary>
    /// Trims these characters off the end of the last line.
    /// </summary>
    public void TrimText(string chars)
    {
        lines[lines.Count - 1] = lines[lines.Count - 1].TrimEnd(chars.ToCharArray());
    }
}

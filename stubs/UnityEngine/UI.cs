// Stand-in for the game engine's UI components (UnityEngine.UI): Text, Image, Slider, Toggle,
// ToggleGroup, Dropdown. They hold the values the scripts set; EngineHost.ScreenText shows Texts
// and Images.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>Something drawn, with a colour.</summary>
    public class Graphic : Behaviour
    {
        Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    /// <summary>A text label.</summary>
    public class Text : Graphic
    {
        string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public FontStyle fontStyle { get; set; } = FontStyle.Normal;

        /// <summary>Width the text needs on one line: 7 units a character (half the default font size of 14).</summary>
        public float preferredWidth => m_Text.Length * 7f;
    }

    /// <summary>An image; the sprite is a placeholder.</summary>
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        public float fillAmount { get; set; } = 1f;
    }

    /// <summary>A slider; its range is the scene's, so the stand-in does not clamp the value.</summary>
    public class Slider : Behaviour
    {
        public float value { get; set; }
    }

    /// <summary>A check box. In a group, turning it on turns the group's other toggles off.</summary>
    public class Toggle : Behaviour
    {
        bool m_IsOn;
        ToggleGroup m_Group;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                m_IsOn = value;
                if (value && m_Group != null)
                    foreach (Toggle other in m_Group.toggles)
                        if (other != this) other.m_IsOn = false;
            }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                value?.toggles.Add(this);
            }
        }
    }

    /// <summary>Toggles of which one at most is on; each Toggle's group (set by the scene) joins it.</summary>
    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    /// <summary>A drop-down list (the scripts only look it up).</summary>
    public class Dropdown : Behaviour { }
}

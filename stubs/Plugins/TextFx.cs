// Stand-in for TextFx (the asset-store text animation plug-in, namespace TextFx).
// TextFxUGUI is a UI Text, as in the plug-in, so `text` and `color` are the Text's own. The letter animations are not
// played: AnimationManager only keeps the settings that src/ writes
// (GetAnimation(i).GetAction(j).m_delay_progression.SetEased(from, to): Event0076/Event0077).
using System.Collections.Generic;
using UnityEngine.UI;

namespace TextFx
{
    public class TextFxUGUI : Text
    {
        private TextFxAnimationManager m_animation_manager = new TextFxAnimationManager();

        public TextFxAnimationManager AnimationManager { get { return m_animation_manager; } }
    }

    public class TextFxAnimationManager
    {
        private readonly List<LetterAnimation> m_master_animations = new List<LetterAnimation>();

        // The prefab's animations are not in the stand-in data: they are made on first use.
        public LetterAnimation GetAnimation(int index)
        {
            while (m_master_animations.Count <= index) m_master_animations.Add(new LetterAnimation());
            return m_master_animations[index];
        }
    }

    public class LetterAnimation
    {
        private readonly List<LetterAction> m_letter_actions = new List<LetterAction>();

        public LetterAction GetAction(int index)
        {
            while (m_letter_actions.Count <= index) m_letter_actions.Add(new LetterAction());
            return m_letter_actions[index];
        }
    }

    public class LetterAction
    {
        public ActionFloatProgression m_delay_progression = new ActionFloatProgression();
    }

    public enum ValueProgression { Eased }

    public class ActionFloatProgression
    {
        public ValueProgression Progression { get; private set; }
        public float ValueFrom { get; private set; }
        public float ValueTo { get; private set; }

        public void SetEased(float start_val, float end_val)
        {
            Progression = ValueProgression.Eased;
            ValueFrom = start_val;
            ValueTo = end_val;
        }
    }
}

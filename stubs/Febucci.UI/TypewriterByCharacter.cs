// Stand-in for Febucci.UI.TypewriterByCharacter, the character-by-character typewriter (Text Animator for Unity).
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI
{
    public class TypewriterByCharacter : MonoBehaviour
    {
        private const int AllCharacters = 99999;

        public float waitForNormalChars = 0.03f;
        public float waitMiddle = 0.2f;
        public float waitLong = 0.6f;
        public float disappearanceWaitTime = 0.015f;

        public UnityEvent onTypewriterStart = new UnityEvent();
        public UnityEvent<char> onCharacterVisible = new UnityEvent<char>();
        public UnityEvent onTextShowed = new UnityEvent();
        public UnityEvent onTextDisappeared = new UnityEvent();

        private TMP_Text tmpText;
        private string visibleText = "";
        private int shownCount;
        private float timer;
        private bool showing;
        private bool disappearing;

        public bool isShowingText => showing;

        private TMP_Text TextComponent => tmpText != null ? tmpText : tmpText = GetComponent<TMP_Text>();

        public void ShowText(string text)
        {
            if (TextComponent != null)
            {
                TextComponent.text = text;
            }
            StartShowingText(true);
        }

        public void StartShowingText(bool restart = false)
        {
            if (showing && !restart)
            {
                return;
            }
            disappearing = false;
            visibleText = StripTags(TextComponent != null ? TextComponent.text : null);
            shownCount = 0;
            timer = 0f;
            showing = true;
            SetVisible(0);
            onTypewriterStart.Invoke();
            if (showing && visibleText.Length == 0)
            {
                Finish();
            }
        }

        public void SkipTypewriter()
        {
            if (showing)
            {
                Finish();
            }
        }

        public void StartDisappearingText()
        {
            showing = false;
            disappearing = true;
            timer = 0f;
            if (TextComponent != null)
            {
                shownCount = System.Math.Min(TextComponent.maxVisibleCharacters, StripTags(TextComponent.text).Length);
            }
        }

        private void Update()
        {
            float dt = Time.unscaledDeltaTime;
            if (showing)
            {
                timer += dt;
                while (showing && shownCount < visibleText.Length && timer >= 0f)
                {
                    char c = visibleText[shownCount];
                    shownCount++;
                    SetVisible(shownCount);
                    timer -= WaitAfter(c);
                    onCharacterVisible.Invoke(c);
                }
                if (showing && shownCount >= visibleText.Length)
                {
                    Finish();
                }
            }
            else if (disappearing)
            {
                timer += dt;
                while (shownCount > 0 && timer >= disappearanceWaitTime)
                {
                    timer -= disappearanceWaitTime;
                    shownCount--;
                }
                SetVisible(shownCount);
                if (shownCount == 0)
                {
                    disappearing = false;
                    onTextDisappeared.Invoke();
                }
            }
        }

        private void Finish()
        {
            showing = false;
            shownCount = visibleText.Length;
            SetVisible(AllCharacters);
            onTextShowed.Invoke();
        }

        private float WaitAfter(char c)
        {
            switch (c)
            {
                case '.':
                case '!':
                case '?':
                    return waitLong;
                case ',':
                case ';':
                case ':':
                    return waitMiddle;
                default:
                    return waitForNormalChars;
            }
        }

        private void SetVisible(int count)
        {
            if (TextComponent != null)
            {
                TextComponent.maxVisibleCharacters = count;
            }
        }

        /// <summary>
        /// Any text between '&lt;' and '&gt;' is dropped as a tag and nothing in it is acted on,
        /// whereas Text Animator parses its own tags, running actions such as waits and raising
        /// event messages.
        /// </summary>
        private static string StripTags(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            var builder = new StringBuilder(text.Length);
            int depth = 0;
            foreach (char c in text)
            {
                if (c == '<')
                {
                    depth++;
                }
                else if (c == '>' && depth > 0)
                {
                    depth--;
                }
                else if (depth == 0)
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
    }
}

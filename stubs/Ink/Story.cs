// Stand-in for ink's runtime (Ink.Runtime.Story): a minimal reader and runner for compiled ink JSON.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Ink.Runtime
{
    public class Story
    {
        private readonly JsonElement _root;
        private List<(JsonElement Container, int Index)> _stack = new List<(JsonElement Container, int Index)>();
        private bool _ended;

        public Story(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (!doc.RootElement.TryGetProperty("root", out JsonElement root) || root.ValueKind != JsonValueKind.Array)
                {
                    throw new ArgumentException("Compiled ink JSON has no \"root\" container.", nameof(json));
                }
                _root = root.Clone();
            }
            ResetState();
        }

        public bool canContinue
        {
            get
            {
                var stack = new List<(JsonElement Container, int Index)>(_stack);
                bool ended = _ended;
                return NextLine(stack, ref ended).Length > 0;
            }
        }

        /// <summary>
        /// Once the story has stopped, this stub returns an empty string, whereas ink's runtime
        /// throws when Continue is called while canContinue is false.
        /// </summary>
        public string Continue()
        {
            return NextLine(_stack, ref _ended);
        }

        public void ResetState()
        {
            _stack = new List<(JsonElement Container, int Index)> { (_root, 0) };
            _ended = false;
        }

        public void ChoosePathString(string path)
        {
            JsonElement container = _root;
            foreach (string part in path.Split('.'))
            {
                int length = container.GetArrayLength();
                JsonElement named = length > 0 ? container[length - 1] : default;
                if (named.ValueKind != JsonValueKind.Object
                    || !named.TryGetProperty(part, out JsonElement child)
                    || child.ValueKind != JsonValueKind.Array)
                {
                    throw new ArgumentException("No container named '" + path + "'.", nameof(path));
                }
                container = child;
            }
            _stack = new List<(JsonElement Container, int Index)> { (container, 0) };
            _ended = false;
        }

        // Returns the next non-empty line (with its "\n" when one ended it), or "" once the story has stopped.
        private static string NextLine(List<(JsonElement Container, int Index)> stack, ref bool ended)
        {
            var text = new StringBuilder();
            while (!ended)
            {
                bool newline = RunLine(stack, text, ref ended);
                if (text.Length > 0)
                {
                    return newline ? text.Append('\n').ToString() : text.ToString();
                }
            }
            return string.Empty;
        }

        // Runs until a "\n" (returns true) or a stop (returns false, sets ended).
        private static bool RunLine(List<(JsonElement Container, int Index)> stack, StringBuilder text, ref bool ended)
        {
            while (true)
            {
                if (stack.Count == 0)
                {
                    ended = true;
                    return false;
                }
                (JsonElement container, int index) = stack[stack.Count - 1];
                if (index >= container.GetArrayLength())
                {
                    stack.RemoveAt(stack.Count - 1);
                    continue;
                }
                stack[stack.Count - 1] = (container, index + 1);
                JsonElement element = container[index];
                // Only nested containers, "^" text, "\n" and done/end are acted on here. Every
                // other command, divert, choice or variable is skipped, unlike ink's runtime,
                // which evaluates them.
                if (element.ValueKind == JsonValueKind.Array)
                {
                    stack.Add((element, 0));
                }
                else if (element.ValueKind == JsonValueKind.String)
                {
                    string value = element.GetString() ?? string.Empty;
                    if (value.StartsWith("^", StringComparison.Ordinal))
                    {
                        text.Append(value, 1, value.Length - 1);
                    }
                    else if (value == "\n")
                    {
                        return true;
                    }
                    else if (value == "done" || value == "end")
                    {
                        ended = true;
                        return false;
                    }
                }
            }
        }
    }
}

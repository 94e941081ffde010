// Replacement for the ink runtime, namespace Ink.Runtime: not inkle's runtime, written from the
// game's calls. It runs the part of compiled ink JSON (inkVersion 21) that the game's stories use:
// containers and named sub-containers, text, newlines, tags, string evaluation for choice texts,
// choice points, diverts to absolute paths, "end" and "done".
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Ink.Runtime
{
    public class Choice
    {
        public string text;
        internal List<Story.Frame> target;
    }

    public class Story
    {
        // A container being run and the index of its next element.
        internal class Frame
        {
            public JsonElement container;
            public int index;
        }

        private JsonElement root;
        private List<Frame> frames = new List<Frame>();
        private Stack<string> evaluated = new Stack<string>();
        private bool ended;

        public List<string> currentTags { get; private set; } = new List<string>();
        public List<Choice> currentChoices { get; } = new List<Choice>();

        public bool canContinue => !ended;

        public Story(string json)
        {
            root = JsonDocument.Parse(json).RootElement.GetProperty("root").Clone();
            frames.Add(new Frame { container = root });
        }

        // Gives the next line with its tags, then runs on through what prints nothing, so that the
        // choices after the line are in currentChoices.
        public string Continue()
        {
            currentTags = new List<string>();
            StringBuilder line = new StringBuilder();
            StringBuilder tag = null;
            StringBuilder str = null;
            bool lineDone = false;

            while (!ended)
            {
                JsonElement? next = Peek();
                if (next == null)
                {
                    ended = true;
                    break;
                }
                JsonElement element = next.Value;
                string value = element.ValueKind == JsonValueKind.String ? element.GetString() : null;
                if (lineDone && str == null && value != null && (value.StartsWith("^") || value == "#"))
                {
                    break;
                }
                frames[frames.Count - 1].index++;

                if (element.ValueKind == JsonValueKind.Array)
                {
                    frames.Add(new Frame { container = element });
                }
                else if (element.ValueKind == JsonValueKind.Object)
                {
                    RunObject(element);
                }
                else if (value.StartsWith("^"))
                {
                    (str ?? tag ?? line).Append(value.Substring(1));
                }
                else
                {
                    switch (value)
                    {
                        case "\n":
                            lineDone = line.ToString().Trim().Length > 0;
                            break;
                        case "#":
                            tag = new StringBuilder();
                            break;
                        case "/#":
                            currentTags.Add(tag.ToString().Trim());
                            tag = null;
                            break;
                        case "str":
                            str = new StringBuilder();
                            break;
                        case "/str":
                            evaluated.Push(str.ToString());
                            str = null;
                            break;
                        case "end":
                        case "done":
                            ended = true;
                            break;
                        case "ev":
                        case "/ev":
                            break;
                        default:
                            throw new NotSupportedException("ink command " + value);
                    }
                }
            }
            return line.ToString().Trim() + "\n";
        }

        public void ChooseChoiceIndex(int choiceIndex)
        {
            frames = currentChoices[choiceIndex].target;
            currentChoices.Clear();
            ended = false;
        }

        private void RunObject(JsonElement element)
        {
            if (element.TryGetProperty("*", out JsonElement path))
            {
                // Flag 4: choice-only text, flag 2: start text, each evaluated as a string before.
                int flags = element.GetProperty("flg").GetInt32();
                string text = (flags & 4) != 0 ? evaluated.Pop() : "";
                if ((flags & 2) != 0)
                {
                    text = evaluated.Pop() + text;
                }
                currentChoices.Add(new Choice { text = text.Trim(), target = Resolve(path.GetString()) });
            }
            else if (element.TryGetProperty("->", out JsonElement target))
            {
                frames = Resolve(target.GetString());
            }
        }

        // The element to run next, leaving the containers that are done; null at the end of the story.
        private JsonElement? Peek()
        {
            while (frames.Count > 0)
            {
                Frame top = frames[frames.Count - 1];
                // A container's last element holds its named sub-containers and flags, not content.
                if (top.index < top.container.GetArrayLength() - 1)
                {
                    return top.container[top.index];
                }
                frames.RemoveAt(frames.Count - 1);
            }
            return null;
        }

        // An absolute path such as "0.c-0": indexes into contents, names into named sub-containers.
        private List<Frame> Resolve(string path)
        {
            List<Frame> resolved = new List<Frame> { new Frame { container = root } };
            foreach (string part in path.Split('.'))
            {
                Frame top = resolved[resolved.Count - 1];
                int last = top.container.GetArrayLength() - 1;
                if (int.TryParse(part, out int index))
                {
                    top.index = index + 1;
                    resolved.Add(new Frame { container = top.container[index] });
                }
                else
                {
                    top.index = last;
                    resolved.Add(new Frame { container = top.container[last].GetProperty(part) });
                }
            }
            return resolved;
        }
    }
}

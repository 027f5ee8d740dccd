/*
 * Flattens the editor's element nodes and connecting lines into a string-to-string map of
 * bracketed form-style keys, and picks fresh ids for new objects. Build writes link entries first,
 * then item entries. The extra fields an item gets depend on its element type and on its condition
 * or command subtype. Finally, Build packs every element's on-screen position into one XML string.
 * Each element's Model supplies the saved values, while its RectTransform supplies only the
 * position. GetNewId reads the same two lists, so a new id can differ from every element and line
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace QuestEditor
{
    public static class QuestEditorDataSaveBuilder
    {
        /// <summary>
        /// Returns a negative id whose magnitude is one more than the largest absolute id among
        /// elements and lines, so it differs from all of them. For example, element ids 3 and -5
        /// with line id 2 give -6.
        /// </summary>
        public static int GetNewId(List<QuestEditorElement> elements, List<QuestEditorLine> lines)
        {
            // With no elements the result is 0 even when lines exist, because the line ids are
            // then never read.
            if (elements.Count == 0)
            {
                return 0;
            }

            // Seeding with the first raw id is harmless, because the loop below also folds in its
            // absolute value. Math.Abs throws OverflowException on int.MinValue.
            int result = elements[0].Model.Id;
            foreach (QuestEditorElement questEditorElement in elements)
            {
                result = System.Math.Max(result, System.Math.Abs(questEditorElement.Model.Id));
            }
            foreach(QuestEditorLine questEditorLine in lines) {
                result = System.Math.Max(result, System.Math.Abs(questEditorLine.Model.Id));
            }

            return -(result + 1);
        }

        /// <summary>
        /// Keys follow the pattern data[group][id][field]. Dictionary.Add throws ArgumentException
        /// if two lines, or two elements, share an id, because their keys would repeat. Line keys
        /// and item keys cannot clash, since they use different group names.
        /// </summary>
        public static Dictionary<string, string> Build(List<QuestEditorElement> elements, List<QuestEditorLine> lines)
        {
            Dictionary<string, string> newValue = new Dictionary<string, string>();

            foreach(QuestEditorLine line in lines)
            {
                newValue.Add("data[links][" + line.Model.Id + "]" + "[from]", line.Model.From.ToString());
                newValue.Add("data[links][" + line.Model.Id + "]" + "[to]", line.Model.To.ToString());
                newValue.Add("data[links][" + line.Model.Id + "]" + "[flags]", line.Model.Flags);
            }

            foreach (QuestEditorElement questEditorElement in elements)
            {
                // Every element gets type, title and flags. The switch below only appends
                // type-specific fields, so Begin, End, Choice, IfRst and any unlisted type save
                // just these three.
                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[type]", questEditorElement.Model.Type.ToString());
                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[title]", questEditorElement.Model.Title);
                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[flags]", questEditorElement.Model.Flags);

                switch(questEditorElement.Model.Type)
                {
                    case ElementType.Begin:
                        break;

                    case ElementType.End:
                        break;

                    case ElementType.Npc:
                        // Npc and Player nodes both store their replica text under the same field
                        // name.
                        newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[replica]", questEditorElement.Model.Replica);
                        break;

                    case ElementType.Player:
                        newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[replica]", questEditorElement.Model.Replica);
                        break;

                    case ElementType.Choice:
                        break;

                    case ElementType.If:
                        // The condition subtype decides which operands follow; an unlisted subtype
                        // saves only if_type.
                        newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[if_type]", questEditorElement.Model.ConditionType.ToString());

                        switch(questEditorElement.Model.ConditionType)
                        {
                            case ConditionType.QuestTrigger:
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[quest_trigger_id]", questEditorElement.Model.QuestTrigger.ToString());
                                // Null or empty operand strings are written as "0", so the field
                                // always has a value. The same default applies to every value and
                                // value2 entry below.
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[value]", string.IsNullOrEmpty(questEditorElement.Model.Value) ? "0" : questEditorElement.Model.Value);
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[value2]", string.IsNullOrEmpty(questEditorElement.Model.Value2) ? "0" : questEditorElement.Model.Value2);
                                break;

                            case ConditionType.DialogTrigger:
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[value]", string.IsNullOrEmpty(questEditorElement.Model.Value) ? "0" : questEditorElement.Model.Value);
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[value2]", string.IsNullOrEmpty(questEditorElement.Model.Value2) ? "0" : questEditorElement.Model.Value2);
                                break;

                            case ConditionType.QuestStatus:
                                // A status condition stores two statuses, written with ToString
                                // rather than defaulted to "0".
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[quest_status]", questEditorElement.Model.QuestStatus.ToString());
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[quest_status2]", questEditorElement.Model.QuestStatus2.ToString());
                                break;
                        }

                        break;

                    case ElementType.Command:
                        // As in the If case, the command subtype picks the extra fields. Quest and
                        // Dialog share cmd_op_type and value, while Bonus and State each add a
                        // single field.
                        newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[cmd_type]", questEditorElement.Model.CommandType.ToString());

                        switch (questEditorElement.Model.CommandType)
                        {
                            case CommandType.Quest:
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[cmd_op_type]", questEditorElement.Model.OperationType.ToString());
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[quest_trigger_id]", questEditorElement.Model.QuestTrigger.ToString());
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[value]", string.IsNullOrEmpty(questEditorElement.Model.Value) ? "0" : questEditorElement.Model.Value);
                                break;

                            case CommandType.Dialog:
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[cmd_op_type]", questEditorElement.Model.OperationType.ToString());
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[value]", string.IsNullOrEmpty(questEditorElement.Model.Value) ? "0" : questEditorElement.Model.Value);
                                break;

                            case CommandType.Bonus:
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[bonus_id]", questEditorElement.Model.BonusId.ToString());
                                break;

                            case CommandType.State:
                                newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[quest_status]", questEditorElement.Model.QuestStatus.ToString());
                                break;
                        }

                        break;

                    case ElementType.IfRst:
                        break;

                    case ElementType.Target:
                        // Target text is stored as it is, with no empty-string default.
                        newValue.Add("data[items][" + questEditorElement.Model.Id + "]" + "[target]", 
                            questEditorElement.Model.Target);
                        break;

                }
            }

            // Positions travel as one XML string rather than as per-item keys, and only ids and
            // coordinates go into it.
            StringBuilder posValue = new StringBuilder();

            posValue.Append("<quest_editor_pos>");

            posValue.Append("<items>");
            foreach (QuestEditorElement questEditorElement in elements)
            {
                // The cast binds before the negation, so each coordinate is truncated toward zero
                // and y changes sign. For example, anchoredPosition (120.7, -40.2) writes x="120"
                // y="40".
                posValue.Append("<item id=\"" + questEditorElement.Model.Id + "\" " + "x=\"" + (int)questEditorElement.GetComponent<RectTransform>().anchoredPosition.x + "\" " + "y=\"" + (int)questEditorElement.GetComponent<RectTransform>().anchoredPosition.y * -1 + "\"/>");
            }
            posValue.Append("</items>");

            posValue.Append("</quest_editor_pos>");
            // The XML goes in last under data[pos], after every link and item entry.
            newValue.Add("data[pos]", posValue.ToString());
            return newValue;
        }
    }
}

/*
 * Checks QuestEditorDataSaveBuilder on its own, with elements and lines built in code. Build turns
 * them into form fields keyed data[links][id][...] and data[items][id][...], writing each element
 * type's own fields, plus an XML string of positions. GetNewId picks an id for a new element.
 */
using System.Collections.Generic;
using QuestEditor;
using UnityEngine;
using Xunit;

namespace Game.Tests.ZenbeRixWindows
{
    /// <summary>The quest editor's save data (nothing in the first commit opens the editor or posts it: its builder alone).</summary>
    public class QuestEditorTests : EngineTest
    {
        /// <summary>
        /// Makes an element object with a RectTransform, so that its anchoredPosition can carry the
        /// position the builder saves.
        /// </summary>
        private static QuestEditorElement Element(QuestEditorElementModel model, float x, float y)
        {
            var element = new GameObject("element", typeof(RectTransform)).AddComponent<QuestEditorElement>();
            element.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            element.Model = model;
            return element;
        }

        private static QuestEditorLine Line(int id, int from, int to)
        {
            var line = new GameObject("line").AddComponent<QuestEditorLine>();
            line.Model = new QuestEditorLineModel { Id = id, From = from, To = to, Flags = "1" };
            return line;
        }

        [Fact]
        public void TheSaveDataHoldsTheLinksEachTypesFieldsAndThePositionsAndANewIdIsBelowTheUsedOnes()
        {
            var elements = new List<QuestEditorElement>
            {
                Element(new QuestEditorElementModel { Id = 3, Type = ElementType.Npc, Title = "Hello", Flags = "0", Replica = "Hi there" }, 120.7f, -45.3f),
                Element(new QuestEditorElementModel { Id = -5, Type = ElementType.If, Title = "Done?", Flags = "0", ConditionType = ConditionType.QuestTrigger, QuestTrigger = 9, Value2 = "2" }, 0, 10),
                Element(new QuestEditorElementModel { Id = 4, Type = ElementType.Command, Title = "Reward", Flags = "0", CommandType = CommandType.Bonus, BonusId = 17 }, 5, 5),
            };
            // One line links the Npc with id 3 to the If with id -5, and ids may be negative.
            var lines = new List<QuestEditorLine> { Line(7, 3, -5) };

            var data = QuestEditorDataSaveBuilder.Build(elements, lines);

            // The If's value field is written as 0 though the model never set it. Each position
            // loses its fraction and has its y negated: (120.7, -45.3) becomes (120, 45) and (0,
            // 10) becomes (0, -10).
            Assert.Equal(new Dictionary<string, string>
            {
                ["data[links][7][from]"] = "3", ["data[links][7][to]"] = "-5", ["data[links][7][flags]"] = "1",
                ["data[items][3][type]"] = "Npc", ["data[items][3][title]"] = "Hello", ["data[items][3][flags]"] = "0", ["data[items][3][replica]"] = "Hi there",
                ["data[items][-5][type]"] = "If", ["data[items][-5][title]"] = "Done?", ["data[items][-5][flags]"] = "0", ["data[items][-5][if_type]"] = "QuestTrigger",
                ["data[items][-5][quest_trigger_id]"] = "9", ["data[items][-5][value]"] = "0", ["data[items][-5][value2]"] = "2",
                ["data[items][4][type]"] = "Command", ["data[items][4][title]"] = "Reward", ["data[items][4][flags]"] = "0", ["data[items][4][cmd_type]"] = "Bonus",
                ["data[items][4][bonus_id]"] = "17",
                ["data[pos]"] = "<quest_editor_pos><items><item id=\"3\" x=\"120\" y=\"45\"/><item id=\"-5\" x=\"0\" y=\"-10\"/><item id=\"4\" x=\"5\" y=\"-5\"/></items></quest_editor_pos>",
            }, data);
            Assert.Equal(-8, QuestEditorDataSaveBuilder.GetNewId(elements, lines));
            Assert.Equal(0, QuestEditorDataSaveBuilder.GetNewId(new List<QuestEditorElement>(), lines));
        }
    }
}

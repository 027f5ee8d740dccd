/*
 * Reads the bank's start-up settings from the game model's raw XML. It looks under
 * root/left_frame/fv for "param" entries, each with a "name" and a "value". From these it takes
 * the tab list and two links, and percent-decodes the links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.EnumsAndConstants.Bank;
using Prividex.Code.Common.Abstractions.UI.Bank;

namespace Prividex.Code.Modules.UI.Bank
{
    public class BankInitialData : IBankInitialData
    {
        public BankInitialData(XDocument rawData)
        {
            // Tabs keeps the order and any duplicates found in the "Tabs" value.
            Tabs = new List<BankTabNames>();
            XElement leftFrame = rawData.Root.Element("left_frame");
            XElement frameSetting = leftFrame.Element("fv");
            List<XElement> paramElements = frameSetting.Elements("param").ToList();
            // The "Tabs" value is split on commas; "bank_safe,bank_exch" gives Chest followed
            // by Services, in that order.
            string[] tabElement = paramElements.Find(element => element.Element("name").Value == "Tabs")
                .Element("value").Value.Split(',');
            // Each tab name must be one of the three known codes. Any other name, including an
            // empty entry from a trailing comma, throws, so no BankInitialData is built.
            foreach (string tab in tabElement)
            {
                switch (tab)
                {
                    case "bank_safe":
                        Tabs.Add(BankTabNames.Chest);
                        break;
                    case "bank_cry_safe":
                        Tabs.Add(BankTabNames.Safe);
                        break;
                    case "bank_exch":
                        Tabs.Add(BankTabNames.Services);
                        break;
                    default:
                        throw new System.Exception("Bank tab '" + tab + "' not supported, sorry.");
                }
            }

            // If no param has the given name, Find returns null and the next member access throws.
            // UnescapeDataString turns sequences such as "%3D" back into "=".
            ActionLink = Uri.UnescapeDataString(paramElements.Find(
                    element => element.Element("name").Value == "ActionLnk_bank_safe_action").Element("value")
                .Value);
            ExitLink = Uri.UnescapeDataString(paramElements.Find(
                element => element.Element("name").Value == "ExitLnk").Element("value").Value);
        }

        public List<BankTabNames> Tabs { get; }
        public string ActionLink { get; }
        public string ExitLink { get; }
    }
}

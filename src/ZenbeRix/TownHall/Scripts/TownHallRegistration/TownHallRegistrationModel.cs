/*
 * Builds the registration state from deserialized server data. Construct copies the text, time and
 * price fields, then rebuilds the arms and icons lists: server default images first, then one
 * custom slot per list. It marks which entry is selected and, when only one side holds a selected
 * custom image, disables the other side's default entries. Image models are ScriptableObject
 * instances made with CreateInstance and destroyed on each rebuild and on Clear, which also
 * destroys this model. GetLinkedImage pairs arms with icons through matching LinkId values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace ZenbeRix.TownHall.Scripts.TownHallRegistration
{
    public class TownHallRegistrationModel: ScriptableObject
    {
        public List<TownHallRegistrationImageModel> ArmsList = new();
        public List<TownHallRegistrationImageModel> IconsList = new();

        public string Title { get; set; }
        public string Description { get; set; }
        public string Statute { get; set; }
        public string Url { get; set; }
        public string UserNotes { get; set; }
        public string AdminNotes { get; set; }
        public string Type { get; set; }

        public TownHallEntryState State { get; set; }

        public long Ctime { get; set; }
        public long Stime { get; set; }
        public long Wtime { get; set; }
        public string Icon { get; set; }
        public string Graphics { get; set; }
        public string DefaultIcon { get; set; }
        public string DefaultGraphics { get; set; }
        public int Price { get; set; }
        public int UserMoney { get; set; }
        public string DefaultDescription { get; set; }
        public string DefaultStatute { get; set; }

        /// <summary>
        /// Can be called again on the same model, because the old image models are destroyed before
        /// the lists are refilled; data.DefaultTexts must not be null, since it is read directly.
        /// </summary>
        public void Construct(TownHallXmlStructures.TownHallRegistrationDataRoot data)
        {
            Title = data.Title;
            Description = data.Description;
            Statute = data.Statute;
            Url = data.Url;
            UserNotes = data.UsrNotes;
            AdminNotes = data.AdmNotes;
            // The integer state is cast straight to the enum, with no range check.
            State = (TownHallEntryState)data.State;
            // A null or empty time becomes 0; any other text goes through long.Parse, which throws
            // on non-numeric input.
            Ctime = string.IsNullOrEmpty(data.Ctime) ? 0 : long.Parse(data.Ctime);
            Stime = string.IsNullOrEmpty(data.Stime) ? 0 : long.Parse(data.Stime);
            Wtime = string.IsNullOrEmpty(data.Wtime) ? 0 : long.Parse(data.Wtime);
            Icon = data.Icon;
            Graphics = data.Graphics;
            DefaultIcon = data.DefIcon;
            DefaultGraphics = data.DefGraphics;
            Price = data.Price;
            UserMoney = data.UserMoney;
            DefaultDescription = data.DefaultTexts.DefDescription;
            DefaultStatute = data.DefaultTexts.DefStatute;

            // Destroy the old ScriptableObjects before clearing, so a rebuild does not leave
            // orphaned instances.
            ArmsList.ForEach(Destroy);
            ArmsList.Clear();
            if (data.DefaultCrests != null && data.DefaultCrests.DefCrests != null)
                foreach (var crests in data.DefaultCrests.DefCrests)
                {
                    CreateModel(crests.Crest, crests.LinkId, TownHallRegistrationImageType.Arm, false, false, false);
                }

            // A default choice selects the default crest whose Url is "clandeficons/" plus its
            // name, for example "3.png" matches "clandeficons/3.png", and adds an empty,
            // unselected custom slot. Otherwise a custom graphic fills a selected custom slot, or
            // an empty slot is added with nothing selected.
            if (!string.IsNullOrEmpty(DefaultGraphics))
            {
                foreach (var arm in ArmsList)
                    if (arm.Url == $"clandeficons/{DefaultGraphics}")
                    {
                        arm.IsSelected = true;
                        // Only the first matching default is selected.
                        break;
                    }
                // Every branch adds exactly one custom slot, so the list always ends with it.
                CreateModel("", -1, TownHallRegistrationImageType.Arm, true, true, false);
            }
            else if (!string.IsNullOrEmpty(Graphics))
                CreateModel(Graphics, -1, TownHallRegistrationImageType.Arm, false, true, true);
            else
                CreateModel("", -1, TownHallRegistrationImageType.Arm, true, true, false);

            IconsList.ForEach(Destroy);
            IconsList.Clear();
            if (data.DefaultIcons != null && data.DefaultIcons.DefIcons != null)
                foreach (var icons in data.DefaultIcons.DefIcons)
                {
                    CreateModel(icons.Icon, icons.LinkId, TownHallRegistrationImageType.Icon, false, false, false);
                }

            // Same selection rules as for arms, applied to DefaultIcon and Icon.
            if (!string.IsNullOrEmpty(DefaultIcon))
            {
                foreach (var icon in IconsList)
                    if (icon.Url == $"clandeficons/{DefaultIcon}")
                    {
                        icon.IsSelected = true;
                        break;
                    }
                CreateModel("", -1, TownHallRegistrationImageType.Icon, true, true, false);
            }
            else if (!string.IsNullOrEmpty(Icon))
                CreateModel(Icon, -1, TownHallRegistrationImageType.Icon, false, true, true);
            else
                CreateModel("", -1, TownHallRegistrationImageType.Icon, true, true, false);
            
            var sArm = GetSelectedArm();
            var sIcon = GetSelectedIcon();

            // A selected custom arm with no icon selected disables every non-custom icon; the
            // block below mirrors this for arms.
            if (sArm != null && sArm.IsCustom && sIcon == null)
                foreach (var icon in IconsList)
                    if (!icon.IsCustom)
                        icon.IsDisable = true;

            if (sIcon != null && sIcon.IsCustom && sArm == null)
                foreach (var arm in ArmsList)
                    if (!arm.IsCustom)
                        arm.IsDisable = true;
        }

        /// <summary>
        /// Also destroys this model, so no reference to it may be used after Clear.
        /// </summary>
        public void Clear()
        {
            ArmsList.ForEach(Destroy);
            ArmsList.Clear();
            IconsList.ForEach(Destroy);
            IconsList.Clear();
            Destroy(this);
        }
                
        /// <summary>
        /// Appends to the list matching the type, so list order follows creation order: defaults
        /// first, custom slot last.
        /// </summary>
        private void CreateModel(string url, int linkId, TownHallRegistrationImageType type, bool isEmpty, bool isCustom, bool isSelected)
        {
            var model = CreateInstance<TownHallRegistrationImageModel>();
            model.Construct(url, linkId, type, isEmpty, isCustom, isSelected);
            if (type == TownHallRegistrationImageType.Arm)
                ArmsList.Add(model);
            else if (type == TownHallRegistrationImageType.Icon)
                IconsList.Add(model);
        }
        
        /// <summary>
        /// Returns the first selected arm, or null when none is selected.
        /// </summary>
        public TownHallRegistrationImageModel GetSelectedArm()
        {
            TownHallRegistrationImageModel selectedModel = null;
            foreach (var image in ArmsList)
                if (image.IsSelected)
                    return image;
            return selectedModel;
        }
        /// <summary>
        /// Returns the first selected icon, or null when none is selected.
        /// </summary>
        public TownHallRegistrationImageModel GetSelectedIcon()
        {
            TownHallRegistrationImageModel selectedModel = null;
            foreach (var image in IconsList)
                if (image.IsSelected)
                    return image;
            return selectedModel;
        }
        
        /// <summary>
        /// Searches the opposite list for the first image with the same LinkId; for example, an arm
        /// with LinkId 5 returns the first icon with LinkId 5, and null when none matches.
        /// </summary>
        public TownHallRegistrationImageModel GetLinkedImage(TownHallRegistrationImageModel current)
        {
            List<TownHallRegistrationImageModel> targetList = null;
            if (current.Type == TownHallRegistrationImageType.Arm)
                targetList = IconsList;
            else if (current.Type == TownHallRegistrationImageType.Icon)
                targetList = ArmsList;

            foreach (var image in targetList)
                if(current.LinkId == image.LinkId)
                    return image;
            return null;
        }
    }
}

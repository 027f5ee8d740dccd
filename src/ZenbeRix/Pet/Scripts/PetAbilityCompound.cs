/*
 * Shows a pet spell through the shared skill widget. Setting Model turns the spell into a
 * one-level skill record and re-initializes the Skill component on the same object in button mode.
 */
using System.Collections.Generic;
using VelroLix.SkillTree;
using UnityEngine;

namespace ZenbeRix.Pet.Scripts
{
    public class PetAbilityCompound : MonoBehaviour
    {
        private PetXmlStructures.Spell model;
        
        public PetXmlStructures.Spell Model
        {
            get => model;
            set
            {
                model = value;
                UpdateView();
            }
        }

        private void UpdateView()
        {
            var level = new Level
            {
                Body = model.Body,
                Mp1 = model.Mp1.ToString(),
                Mp2 = model.Mp2.ToString(),
                Mp3 = model.Mp3.ToString(),
                Pic = model.Pic[(model.Pic.IndexOf('/')+1)..]
            };
            var skill = new Cont
            {
                Title = model.Title,
                Level = new List<Level>
                {
                    level
                }
            };
            
            gameObject.GetComponent<Skill>().Initialize(skill, null, Mode.Button);
        }
    }
}

/*
 * Hands the same UserInfo to the motto and about parts and its Married data to the married part.
 * It then hides the preloader and shows the main content, so the content appears only once every
 * part has its model.
 */
using UnityEngine;

namespace VelroLix.CharacterInfo.About
{
    public class AboutController : PersonalDataControllerBase
    {
        [SerializeField] private MarriedCompound _marriedCompound;
        
        [SerializeField] private MottoCompound _mottoCompound;
        
        [SerializeField] private AboutCompound _aboutCompound;
        
        [SerializeField] private GameObject _mainGO;
        
        [SerializeField] private GameObject _preloaderGO;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            
            _marriedCompound.SetModel(userInfo.Married);
            
            _mottoCompound.SetModel(userInfo);
            
            _aboutCompound.SetModel(userInfo);
            
            _preloaderGO.SetActive(false);
            _mainGO.SetActive(true);
        }
    }
}

/*
 * Opens the mail name book screen through the UI manager fetched in Start, hands it the caller's
 * contact selection callback, then closes and destroys that instance.
 */
using System;
using Prividex.Code.Modules.UI.Management.Abstractions;
using com.rensavik.Unity.Converged;
using UnityEngine;

namespace ZenbeRix.Mail.Scripts
{
	public class MailNameBookStarter : ConvergedMonoBehaviour
    {
        IUiManager uiManager;
		GameObject NameBook;
		
		void Start() 
		{
            uiManager = Convergence.Ask<IUiManager>();
		}
		
		public void Show(Action<ContactModel> selectHandler) 
		{
			// Overwrites the stored instance, so Close acts only on the most recent one.
			NameBook = uiManager.OpenArbitraryUi(Uis.NameBookMail);
			NameBook.GetComponent<MailNameBookCompound>().ContactSelectHandler = selectHandler;
		}
		
		public void Close()
		{
			uiManager.CloseUiInstance(NameBook);
			Destroy(NameBook);
		}
	}
}

using UnityEngine;
using com.rensavik.Unity.Converged;
using System;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.Hints;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Элемент списка писем
    /// </summary>
    public class MailLettersListItemCompound : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Raised whenever the row's checkbox value changes, so the owner can recount selections.
        /// </summary>
        public delegate void OnCheckBoxSelectChangedDelegate();
        public event OnCheckBoxSelectChangedDelegate CheckBoxSelectChanged;
        
        public delegate void OnLetterClickDelegate(LetterModel model);
        public event OnLetterClickDelegate OnLetterClick;

        private LetterModel model;
        private MailLettersListItemBindings Bindings;
        private IRawLocalizationDataProvider Localizations;        
        private UnityAction clickAction;

        //--- чекбокс
        public bool Checked
        {
            get { return Bindings.CheckBox.isOn; }
            // Setting the value programmatically does not fire CheckBoxSelectChanged.
            set { Bindings.CheckBox.SetIsOnWithoutNotify(value); }
        }
        
        //--- Модель письма
        public LetterModel Model
        {
            get{ return model; }
            
            set
            {
                model = value;
                // Every assignment rebuilds the view and adds fresh checkbox listeners
                // to the same components.
                UpdateView();
            }
        }
        
        
        /// <summary>
        /// Values are indices into Bindings.IconList.
        /// </summary>
        public enum ICONS
        {
            MONEY_READ = 0,
            MONEY_NEW = 1,
            ATTACH_READ = 2,
            ATTACH_NEW = 3,
            LETTER_READ = 4,
            LETTER_NEW = 5,
            SYSTEM_ATTACH_READ = 6,
            SYSTEM_ATTACH_NEW = 7,
            SYSTEM_READ = 8,
            SYSTEM_NEW = 9,

            /// <summary>
            /// UNSET shares the value 4 with LETTER_READ, so the two cannot be told apart once
            /// cast.
            /// </summary>
            UNSET = 4
        }

        /// <summary>
        /// Обновление отображения по модели письма
        /// </summary>
        private void UpdateView()
        {
            //--- инициализируем ссылки
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            
            //--- получаем ссылки на компоненты
            Bindings = GetComponent<MailLettersListItemBindings>();
            
            //--- регистрируем обработку изменения состояния чекбокса
            Bindings.CheckBox.onValueChanged.AddListener(isSelected => CheckBoxSelectChanged?.Invoke());
            
            //--- устанавливаем иконку письма, предварительно отображая ее, ибо скрывается в Неактивном состоянии
            Color tmpColor = Bindings.Icon.GetComponent<Image>().color;
            // Resets alpha to opaque first, because SelectIcon may lower it to 0.5 for COD letters
            // and a reused row would otherwise keep that.
            tmpColor.a = 1f;
            Bindings.Icon.GetComponent<Image>().color = tmpColor;
            Bindings.Icon.sprite = SelectIcon();
            Bindings.Icon.GetComponent<Image>().SetNativeSize();
            
            //--- определяем время получения (отправки) письма
            Bindings.Time.text = FormatTime(model.Ctime);
            
            //--- применяем к полю, если непрочитанные полученные письма
            BoldOrNotToBold(Bindings.Time);
            
            //--- определяем время жизни письма
            Bindings.Lifetime.text = FormatLifetime(model.Ltime);
            
            //--- применяем к полю, если непрочитанные полученные письма
            BoldOrNotToBold(Bindings.Lifetime);
            
            //--- устанавливаем имя отправителя
            if (model.Type == LetterModel.LetterType.ADMIN)
                Bindings.Author.text = Localizations.GetLocalizedString("Mail.SystemNick");
            else
                Bindings.Author.text = model.FromName;
            
            //--- применяем к полю, если непрочитанные полученные письма
            BoldOrNotToBold(Bindings.Author);
            
            //--- определяем текст темы письма
            Bindings.Topic.text = model.Subject;
            // The hover hint shows the full subject, which the cell may not fit.
            Bindings.Topic.GetComponent<ISimpleHintInvoker>().GetModel().Text = model.Subject;
            
            //--- применяем к полю, если непрочитанные полученные письма
            BoldOrNotToBold(Bindings.Topic);
            
            //--- регистрируем обработку клика по объекту письма
            if (clickAction == null)
                Bindings.bg.GetComponent<Button>().onClick.AddListener(clickAction = ()=>{OnLetterClick?.Invoke(model);});
        }
        
        /// <summary>
        /// Делает разделяющие полосы прозрачными
        /// </summary>
        /// <param name="visible">Показывать/скрывать</param>
        public void UpdateBG(bool visible)
        {
            ColorBlock tmpColorBlock = Bindings.bg.GetComponent<Button>().colors;
            Color tmpColor = tmpColorBlock.normalColor;
            tmpColor.a = visible ? 1 : 0;
            tmpColorBlock.normalColor = tmpColor;
            Bindings.bg.GetComponent<Button>().colors = tmpColorBlock;
        }

        /// <summary>
        /// Применяем/не применяем к полю жирный шрифт, если получено непрочитанное письмо
        /// </summary>
        /// <param name="field">Объект, содержащий TextMeshProUGUI field</param>
        private void BoldOrNotToBold(TextMeshProUGUI field)
        {
            // Bold marks only unread received letters; sent rows keep whatever font style they
            // already have.
            if (model.TabType == LetterTabType.GETTED)
            {
                if (!model.Read)
                    field.fontStyle = FontStyles.Bold;
                else
                    field.fontStyle = FontStyles.Normal;
            }
        }
        
        /// <summary>
        /// Выбор иконки письма в зависимости от полученных данных
        /// </summary>
        /// <returns></returns>
        private Sprite SelectIcon()
        {
            ICONS icon = ICONS.LETTER_READ;
            
            switch (model.Type)
            {
                case LetterModel.LetterType.USER:
                case LetterModel.LetterType.UNSET:
                    
                    // For user letters money takes precedence over an attachment when choosing the
                    // icon.
                    if (model.Money > 0)
                        icon = model.Read ? ICONS.MONEY_READ : ICONS.MONEY_NEW;
                    else if (model.Attach)
                        icon = model.Read ? ICONS.ATTACH_READ : ICONS.ATTACH_NEW;
                    else
                        icon = model.Read ? ICONS.LETTER_READ : ICONS.LETTER_NEW;
                    
                    break;
                case LetterModel.LetterType.ADMIN:

                    if (model.Attach || model.Money > 0)
                        icon = model.Read ? ICONS.SYSTEM_ATTACH_READ : ICONS.SYSTEM_ATTACH_NEW;
                    else
                        icon = model.Read ? ICONS.SYSTEM_READ : ICONS.SYSTEM_NEW;

                    break;

                // Cash-on-delivery letters always use the attachment icon; when there is no
                // attachment it is drawn half transparent.
                case LetterModel.LetterType.COD:

                    icon = model.Read ? ICONS.ATTACH_READ : ICONS.ATTACH_NEW;
                    
                    //--- если это наложка, но денег нет - она прозрачней
                    if (!model.Attach)
                    {
                        Color tmpColor = Bindings.Icon.GetComponent<Image>().color;
                        tmpColor.a = 0.5f;
                        Bindings.Icon.GetComponent<Image>().color = tmpColor;
                    }
                    break;
            }
            
            return Bindings.IconList[(int)icon];
        }
        
        /// <summary>
        /// Форматирование получаемой строки даты
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private string FormatTime(long seconds)
        {
            string timeString = "";
            
            // The unix seconds are converted to the device's local time zone. Example: 0 shows as
            // 01.01.1970 00:00 under UTC.
            var timeOffset = DateTimeOffset.FromUnixTimeSeconds(seconds);
            var time = timeOffset.LocalDateTime;
            
            //--- день
            timeString += (time.Day < 10) ? "0" + time.Day + "." : time.Day + ".";
            
            //--- месяц
            timeString += (time.Month < 10) ? "0" + time.Month + "." : time.Month + ".";
            
            //--- год
            timeString += time.Year + " ";
            
            //--- часы
            timeString += (time.Hour < 10) ? "0" + time.Hour + ":" : time.Hour + ":";
            
            //--- минуты
            timeString += (time.Minute < 10) ? "0" + time.Minute : time.Minute.ToString();
            
            return timeString;
        }
        
        /// <summary>
        /// Форматирование полученного времени жизни
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private string FormatLifetime(int seconds)
        {
            // Splits into days, hours and minutes. Example: 90061 s gives 1 day, 1 hour and 1
            // minute, shown as days and hours only because minutes appear only when days are 0.
            string time = "";
            
            //--- получаем дни
            int days = seconds / 60 / 60 / 24;
            seconds -= days  * 60 * 60 * 24;
            
            //--- получаем часы
            int hours = seconds / 60 / 60;
            seconds -= hours * 60 * 60;
            
            //--- получаем минуты
            int minutes = seconds / 60;
            seconds -= minutes * 60;
            
            if (days > 0)
            {
                time += days + Localizations.GetLocalizedString("Mail.expire_days") + " ";
            }

            if (hours > 0)
            {
                time += hours + Localizations.GetLocalizedString("Mail.expire_hours") + " ";
            }

            // Under a minute, or 0, the result is an empty string.
            if (days == 0 && minutes > 0)
            {
                time += minutes + Localizations.GetLocalizedString("Mail.expire_minutes");
            }
        
            return time;
        }
    }
}

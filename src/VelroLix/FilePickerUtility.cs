/*
 * Lets a web page host pick files through a hidden HTML file input. Start injects JavaScript that
 * creates the input once per game object name and, on each document click, opens it after a delay
 * if a pointer-down on this button marked it 'focused'. The button stays active only while
 * ShowInRect is called between consecutive Updates. For each chosen file the page sends its name
 * to FileNameResult and then an object URL to FileDialogResult, which downloads the bytes and
 * passes them with the name to the receiver callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;

namespace VelroLix
{
    public class FilePickerUtility : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        Text _buttonText;

        /// <summary>
        /// Baked into the JavaScript when Start runs, so changing it later does not reach the page.
        /// </summary>
        int _delayMilliseconds = 500;

        Action _onClickCallback;
        Action<byte[], string> _blobRecieverCallback;
        bool _needToShow;
        string _fileExtension;

        public void ShowInRect(Rect rect, Action onClickCallback, Action<byte[], string> blobRecieverCallback, string buttonCaption, string fileExtension)
        {
            _onClickCallback = onClickCallback;
            _blobRecieverCallback = blobRecieverCallback;
            _needToShow = true;
            _fileExtension = fileExtension;

            gameObject.SetActive(true);

            var rectTransform = GetComponent<RectTransform>();
            // The y is negated because anchoredPosition's y axis points up while the given rect's
            // y grows downward.
            rectTransform.anchoredPosition = new Vector2(rect.x, -rect.y);
            rectTransform.sizeDelta = rect.size;

            _buttonText.text = buttonCaption;
        }

        private void Update()
        {
            // Each ShowInRect call keeps the object alive for one Update; an Update with no call
            // since the last one deactivates it.
            if (_needToShow)
            {
                _needToShow = false;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        void Start()
        {
            // The input's id and the JavaScript names all embed gameObject.name, so each object
            // gets its own input and handlers, and SendMessage targets this object by that name.
            // The input is created with class 'focused' and then cleared, so the dialog opens only
            // after a later pointer-down sets the class again.
            Application.ExternalEval(@"
    var fileuploader" + gameObject.name + @" = document.getElementById('fileuploader" + gameObject.name + @"');
    if (!fileuploader" + gameObject.name + @") {
        fileuploader" + gameObject.name + @" = document.createElement('input');
        fileuploader" + gameObject.name + @".setAttribute('style','display:none;');
        fileuploader" + gameObject.name + @".setAttribute('type', 'file');
        fileuploader" + gameObject.name + @".setAttribute('multiple', '');
        fileuploader" + gameObject.name + @".setAttribute('id', 'fileuploader" + gameObject.name + @"');
        fileuploader" + gameObject.name + @".setAttribute('class', 'focused');
        document.getElementsByTagName('body')[0].appendChild(fileuploader" + gameObject.name + @");

        fileuploader" + gameObject.name + @".onchange = function(e) {
        var files = e.target.files;
            for (var i = 0, f; f = files[i]; i++) {
                //window.alert(URL.createObjectURL(f));
                console.log(typeof f);
                var fullPath = fileuploader" + gameObject.name + @".value.name;
                console.log(fullPath);
                console.log(typeof fullPath);
                console.log(f.name);
                SendMessage('" + gameObject.name + @"', 'FileNameResult', f.name);
                SendMessage('" + gameObject.name + @"', 'FileDialogResult', URL.createObjectURL(f));
            }
        };
    }
    fileuploader" + gameObject.name + @".setAttribute('class', '');

    function showMessage" + gameObject.name + @"() {
        if (fileuploader" + gameObject.name + @".getAttribute('class') == 'focused') {
            fileuploader" + gameObject.name + @".setAttribute('class', '');
            fileuploader" + gameObject.name + @".click();
        }
    }

    function showDelayedMessage" + gameObject.name + @"() {
        setTimeout(showMessage" + gameObject.name + @", " + _delayMilliseconds + @");
    }

document.addEventListener('click', showDelayedMessage" + gameObject.name + @");
            ");
        }

        /// <summary>
        /// Flips y against Screen.height and removes the pivot offset to get a top-left-origin
        /// rect; e.g. pivot (0.5, 0.5), size 100×40, position (200, 300) and screen height 600 give
        /// (150, 280, 100, 40).
        /// </summary>
        private Rect rectTransformToScreenSpace(RectTransform transform)
        {
            Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
            Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
            rect.x -= (transform.pivot.x * size.x);
            rect.y -= ((1.0f - transform.pivot.y) * size.y);
            return rect;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!gameObject.activeSelf)
                return;
            Rect r = rectTransformToScreenSpace(GetComponent<RectTransform>());
            // Only presses whose mouse position falls inside this RectTransform open the dialog.
            if (!RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition))
                return;
            _onClickCallback?.Invoke();
            // Setting the class to 'focused' arms the page's delayed click handler, which clears
            // it and calls click() on the input, so one press opens the dialog once.
            Application.ExternalEval(@"
var fileuploader" + gameObject.name + @" = document.getElementById('fileuploader" + gameObject.name + @"');
if (fileuploader" + gameObject.name + @") {
    fileuploader" + gameObject.name + @".setAttribute('class', 'focused');
}
            ");
        }

        async void loadFile(string path)
        {
            // Reads the whole file at a local path and passes its bytes with the file name minus
            // its extension.
            _blobRecieverCallback?.Invoke(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
        }

        /// <summary>
        /// Pairs each FileNameResult with the next FileDialogResult, relying on the page sending
        /// the name before the URL for every file.
        /// </summary>
        string _lastName = null;

        // For dialog result string
        public void FileNameResult(string path)
        {
            Debug.Log("FileNameResult! path = " + path);
            _lastName = Path.GetFileNameWithoutExtension(path);
        }

        // For dialog result string
        public void FileDialogResult(string fileUrl)
        {
            Debug.Log("FileDialogResult! fileUrl = " + fileUrl);
            // An empty URL skips loading, but the stored name is still cleared so it cannot attach
            // to a later file.
            if (!string.IsNullOrEmpty(fileUrl))
                startLoadingUrl(fileUrl, _lastName);
            _lastName = null;
        }

        async void startLoadingUrl(string url, string name)
        {
            // Read before the await, so this load reports to the callback set at the time it
            // started even if ShowInRect replaces it meanwhile.
            var callback = _blobRecieverCallback;
            if (callback != null)
            {
                var bytes = await new BytesUrlLoader(url);
                callback(bytes, name);
            }
        }
    }
}

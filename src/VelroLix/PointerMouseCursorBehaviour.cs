using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix
{
/// <summary>    
/// Пример использования:    
/// 1. Наследоваться от класса PointerMouseCursorBehaviour (реализует интерфейсы IPointerEnterHandler и IPointerExitHandler).
/// 2. В наследуемом классе переопределить методы:            protected override void onPointerEnter();           protected override void onMouseOver();           protected override void onMouseExit();    
///         только те, что необходимы, в них указать triggers.
/// 3. К объекту добавить созданный компонент.
/// 
/// Рекомендуется помещать блок прозрачной графики для того, чтобы эмулировать кнопку и указав в методах нужный слой
/// для того, чтобы блок наведения был по более широкой площади, чем нужный зачастую блок графики.
/// </summary>
public abstract class PointerMouseCursorBehaviour : FastUpdatableMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Tracks hover so enter and exit fire once per hover, however many events arrive.
    /// </summary>
    private bool _isPointerOver;

    protected virtual void onPointerEnter() { }
    protected virtual void onMouseOver() { }
    protected virtual void onMouseExit() { }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (!_isPointerOver)
            onPointerEnter();

        _isPointerOver = true;
        // Over fires on entry as well as on every fast update while hovered.
        onMouseOver();
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        if (_isPointerOver)
            onMouseExit();
        _isPointerOver = false;
    }

    /// <summary>
    /// Unity sends no pointer exit for disabled objects, so exit is raised here to keep enter and
    /// exit paired.
    /// </summary>
    protected virtual void OnDisable()  // Для того, чтобы события выполнялись и при деактивации объекта 
    {
        if (_isPointerOver)
        {
            _isPointerOver = false;
            onMouseExit();
        }
    }

    protected virtual void OnDestroy()
    {
        if (_isPointerOver)
        {
            _isPointerOver = false;
            onMouseExit();
        }
    }

    /// <summary>
    /// Repeats the over callback each fast update while the pointer stays inside.
    /// </summary>
    protected override void FastUpdate()
    {
        if (_isPointerOver)
            onMouseOver();
    }
}
}

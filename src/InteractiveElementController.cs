/*
 * Turns raw UITouch events into game gestures. SetEvent receives each phase, keeps per-id state in
 * touches and picks the InteractiveElement under a touch by raycast and projection. It raises
 * events for element touch, move, tap, double tap, swipe and assist, as well as plain taps, drags
 * and pinch zoom. Update ages each touch's tap timer, so a second touch on the same element within
 * TAP_DELAY counts as a double tap. A second simultaneous touch cancels selection and switches
 * active touches to zoom until one ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InteractiveElementController : UIElement, UIEventListener 
{
    // Максимальное количество устройств, которые одновременно могут перетаскивать объекты
    private const int DEFAULT_TOUCH_COUNT = 2;
    // Максимально допустимый сдвиг(в пикселях) курсора при имитации нажатия (по умолчанию 5 мм)
    private const float MAX_TAP_DELTA = 5f;
    // Максимальное время между касаниями при распознавании двойного нажатия (в секундах)
    private const float TAP_DELAY = 0.5f;
    // Длина проверяющего луча
    private const float DISTANCE = 100f;

    /// <summary>
    /// Cached instance filled lazily by Find.
    /// </summary>
    public static InteractiveElementController controllerReference;

    //Тип действий, выполняемых после касания элементов управления
    [Serializable]
    public class ElementTouch
    {
        public enum Type
        {
            Move,
            Zoom
        }
        //Тип действия
        public Type type;
        //Начальная позиция касания на экране
        public Vector2 startScreenPosition;
        //Текущая позиция касания на экране
        public Vector2 updatedScreenPosition;
        //Ссылка на объект
        public InteractiveElement element;
        //Cчетчик кликов
        public int tapCount;
        //Таймер сброса счетчика кликов
        public float timer;
        //Возвращает true,если касания происходят
        public bool active
        {
            get
            {
                // Vector2.zero marks "no touch", so activity depends only on startScreenPosition.
                return this.startScreenPosition != Vector2.zero;
            }
        }
        //Сбрасывает параметры касания
        public void Release()
        {
            // Only positions and type are reset; element, tapCount and timer survive, which lets a
            // following touch on the same element count as a repeat tap.
            this.updatedScreenPosition = this.startScreenPosition = Vector2.zero;
            this.type = Type.Move;
        }
    }
    //Размеры области срабатывания
    public Vector2 size;
    //Коллекция интерактивных плоских объектов
    public List<InteractiveElement> elements;
    //Массив с информацией о текущих касаниях
    public ElementTouch[] touches = new ElementTouch[DEFAULT_TOUCH_COUNT];

    /// <summary>
    /// World-space pick radius added to each element's bound.
    /// </summary>
    public float activeRadius = 1f;
    Camera gameCamera;

    /// <summary>
    /// Captured once in Start; GetElementAtPoint projects element pivots along it.
    /// </summary>
    Vector3 cameraDirection;

    public event Action<Vector3> onTouchBegan;
    public event Action<Vector3, Vector2> onTouchMoved;
    public event Action<Vector3> onTouchEnded;

    public event Action<int> onMultiTouch;

    public event Action<float> onZoom;

    public event Action<InteractiveElement> onElementTouch;
    public event Action<InteractiveElement, Vector3> onElementMoved;
    public event Action<InteractiveElement> onElementTap;
    public event Action<InteractiveElement> onElementDoubleTap;
    public event Action<InteractiveElement, Vector3> onElementSwipe;
    public event Action<InteractiveElement, InteractiveElement> onElementAssist;

    public event Action<InteractiveElement> onElementSelectionCancel;
    public event Action<InteractiveElementController> onSelectionCancel;

    //Событие имитации выбора на экране
    public event Action<Vector3> onTap;

    float maxTapDelta
    {
        get
        {
            // Screen.height divided by twice orthographicSize is pixels per world unit. Example:
            // height 1080 and size 5 give 108, so the threshold is 540 pixels.
            return InteractiveElementController.MAX_TAP_DELTA * Screen.height / (gameCamera.orthographicSize * 2f); 
        }
    }
    //Возвращает объект this с уникальным экземпляром
    public static InteractiveElementController Find()
    {
        if (InteractiveElementController.controllerReference == null)
        {
            // A null result is cached as null and searched again next call.
            InteractiveElementController.controllerReference = (InteractiveElementController)FindObjectOfType(typeof(InteractiveElementController));
        }
        return InteractiveElementController.controllerReference;
    }

    // Замена стандартного метода

    public override bool show
    {
        get
        {
            return base.show;
        }
        set
        {
            base.show = value;
            // Hiding resets every tracked touch to inactive; showing changes nothing.
            if (!value)
            {
                for (int i = 0; i < this.touches.Length; i++)
                {
                    this.touches[i].Release();
                }
            }
        }
    }

    Rect bound
    {
        get
        {
            var position = this.position;
            // Centered on this object's x and y. Example: position (0,0) and size (10,4) span from
            // (-5,-2) to (5,2).
            return new Rect(position.x - size.x / 2, position.y - size.y / 2, size.x, size.y);
        }
    }

    int touchCount
    {
        get
        {
            // Counts slots with a nonzero start position, so the result is at most touches.Length.
            var count = 0;
            for (int i = 0; i < touches.Length; i++)
            {
                if (touches[i].active)
                {
                    count++;
                }
            }

            return count;
        }
    }

    void Start()
    {
        // maxTapDelta reads this camera's orthographicSize.
        this.gameCamera = Camera.main;
        this.cameraDirection = this.gameCamera.transform.forward;
    }

    void Update()
    {
        var delta = Time.deltaTime;
        // Slots are dereferenced without null checks, so each must hold an ElementTouch.
        for (int i = 0; i < this.touches.Length; i++)
        {
            var touch = touches[i];
            if (touch.timer > 0f)
            {
                touch.timer -= delta;
                if (touch.timer <= 0f)
                {
                    // Example: a touch on A sets tapCount 1 and a timer of 0.5. A second touch on
                    // A 0.3 s later counts 2, but after 0.6 s it starts over at 1.
                    touch.tapCount = 0;
                }
            }
        }
    }
    // Помещает объект в коллекцию
    public void AddElement(InteractiveElement element)
    {
        // No duplicate check; RemoveElement removes one occurrence.
        this.elements.Add(element);
    }
    // Удаляет объект из коллекции
    public void RemoveElement(InteractiveElement element)
    {
        this.elements.Remove(element);
    }
    // Замена стандартного метода
    public int order
    {
        get
        {
            return this.depth;
        }
    }
    //Возвращает true, если луч попадает в область срабатывания
    public bool Contains(Ray ray)
    {
        // Only the ray origin's x and y are tested, and only while shown.
        return this.show && this.bound.Contains(ray.origin);
    }
    public InteractiveElement GetElementAtPoint(Vector3 point, Vector3 normal)
    {
        // Elements are skipped when disabled. Each pivot is projected onto the hit surface, and
        // those within activeRadius plus bound qualify. Higher priority wins, and ties go to the
        // nearer one. Example: activeRadius 1 and bound 0.5 allow up to 1.5 units; A (priority 0,
        // sqrDistance 0.2) loses to B (priority 1, sqrDistance 1.0).
        InteractiveElement element = null;
        float minSqrDistance = float.PositiveInfinity;
        // Starting at 0 means an element with negative priority is never returned.
        int priority = 0;
        for (int i = 0; i < this.elements.Count; i++)
        {
            InteractiveElement item = elements[i];
            if (!item.disable)
            {
                Vector3 projection = this.GetProjection(item.pivot, this.cameraDirection, point, normal);
                float sqrDistance = (point - projection).sqrMagnitude;
                float sqrRadius = (activeRadius + item.bound) * (activeRadius + item.bound);
                if (sqrDistance < sqrRadius)
                {
                    if (item.priority > priority || (item.priority == priority && sqrDistance < minSqrDistance))
                    {
                        priority = item.priority;
                        minSqrDistance = sqrDistance;
                        element = item;
                    }
                }
            }
        }

        return element;
    }

    Vector3 GetProjection(Vector3 point, Vector3 direction, Vector3 planePoint, Vector3 normal)
    {
        // Moves point along direction to the axis-aligned plane through planePoint, with the axis
        // chosen by the largest normal component; ties fall to the Z plane. Example: normal
        // (0,1,0), planePoint y 0, point (2,3,1) and direction (0,-1,1) give (2,0,4).
        Vector3 absNormal = new Vector3(Mathf.Abs(normal.x), Mathf.Abs(normal.y), Mathf.Abs(normal.z));
        // если нормаль близка к оси X
        if (absNormal.x > absNormal.y && absNormal.x > absNormal.z)
        {
            return new Vector3(planePoint.x,
                ((planePoint.x - point.x) * direction.y) / direction.x + point.y,
                ((planePoint.x - point.x) * direction.z) / direction.x + point.z);
        }
        // если нормаль близка к оси Y
        if (absNormal.y > absNormal.x && absNormal.y > absNormal.z)
        {
            return new Vector3(((planePoint.y - point.y) * direction.x) / direction.y + point.x,
                planePoint.y,
                ((planePoint.y - point.y) * direction.z) / direction.y + point.z);
        }

        return new Vector3(((planePoint.z - point.z) * direction.x) / direction.z + point.x,
            ((planePoint.z - point.z) * direction.y) / direction.z + point.y,
            planePoint.z);
    }

    public bool SetEvent(UITouch touch)
    {
        // Ids without a slot are ignored. Every path returns true.
        if (touch.id > this.touches.Length - 1)
        {
            return true;
        }

        Ray ray;
        RaycastHit hit;
        ElementTouch elementTouch = this.touches[touch.id];
        switch (touch.phase)
        {
            case TouchPhase.Began:
                {
                    // This touch now counts in touchCount, so a second finger makes it exceed 1.
                    elementTouch.startScreenPosition = elementTouch.updatedScreenPosition = touch.screenPosition;

                    //Второе касание
                    if (this.touchCount > 1)
                    {
                        //Отменяет текущее выделение
                        this.CancelSelection();
                        //Переключение в режим зума
                        for (int j = 0; j < this.touches.Length; j++)
                        {
                            if (this.touches[j].active)
                            {
                                this.touches[j].type = ElementTouch.Type.Zoom;
                            }
                        } 
                        // Passes the number of active touches, including the one that just began.
                        OnMultiTouch(this.touchCount);
                    }
                    //Первое касание
                    else
                    {
                        // On a raycast miss within DISTANCE, only the positions are stored and no
                        // event fires.
                        ray = this.gameCamera.ScreenPointToRay(touch.screenPosition);
                        if (Physics.Raycast(ray, out hit, InteractiveElementController.DISTANCE))
                        {
                            InteractiveElement element = this.GetElementAtPoint(hit.point, hit.normal);
                            if (element != null)
                            {
                                // A repeat touch on the same element while tapCount is still above
                                // zero only increments the count, so OnElementTouch fires just on
                                // the first touch.
                                if (elementTouch.element != null && elementTouch.element == element  && elementTouch.tapCount > 0)
                                {
                                    elementTouch.tapCount++;
                                }
                                else
                                {
                                    elementTouch.element = element;
                                    elementTouch.type = ElementTouch.Type.Move;
                                    elementTouch.tapCount = 1;
                                    this.OnElementTouch(element);
                                }
                                // Each touch on an element restarts the window for the next tap.
                                elementTouch.timer = InteractiveElementController.TAP_DELAY;
                            }
                            else
                            {
                                // Touching empty ground drops the held element and tap history.
                                elementTouch.element = null;
                                elementTouch.tapCount = 0;
                            }
                            this.OnTouchBegan(hit.point);
                        }
                    }
                    break;
                }
            case TouchPhase.Moved:
                {
                    //Режим зума
                    if (elementTouch.type == ElementTouch.Type.Zoom)
                    {
                        // The span is this touch's position minus the other active touches'
                        // positions; with two fingers, that is the vector between them, taken
                        // before this touch updates.
                        Vector2 previousSpan = elementTouch.updatedScreenPosition;

                        for (int k = 0; k < this.touches.Length; k++)
                        {
                            if (this.touches[k].active && this.touches[k] != elementTouch)
                            {
                                previousSpan -= this.touches[k].updatedScreenPosition;
                            }
                        }
                        elementTouch.updatedScreenPosition = touch.screenPosition;
                        Vector2 currentSpan = elementTouch.updatedScreenPosition;

                        for (int l = 0; l < this.touches.Length; l++)
                        {
                            if (this.touches[l].active && this.touches[l] != elementTouch)
                            {
                                currentSpan -= this.touches[l].updatedScreenPosition;
                            }
                        }

                        // Example: fingers at (100,0) and (300,0) give a span of 200; moving the
                        // first to (50,0) gives 250, so zoom receives +50 when spreading.
                        this.OnZoom(currentSpan.magnitude - previousSpan.magnitude);
                    }
                    else
                    {
                        Vector2 screenPosition = touch.screenPosition;
                        ray = this.gameCamera.ScreenPointToRay(screenPosition);
                        if (Physics.Raycast(ray, out hit, DISTANCE))
                        {
                            if (elementTouch.element != null)
                            {
                                if (elementTouch.element.movable)
                                {
                                    // Movable elements follow the finger's world hit point
                                    // directly.
                                    this.OnElementMoved(elementTouch.element, hit.point);
                                }
                                else
                                {
                                    Vector2 delta = elementTouch.startScreenPosition - touch.screenPosition;
                                    // Drifting farther than maxTapDelta from the start drops the
                                    // selection, and the gesture continues as a plain drag.
                                    if (delta.magnitude > this.maxTapDelta)
                                    {
                                        this.OnElementSelectionCancel(elementTouch.element);
                                        elementTouch.element = null;
                                    }
                                    // The screen delta is measured from the last stored position.
                                    this.OnTouchMoved(hit.point, screenPosition - elementTouch.updatedScreenPosition);
                                }
                            }
                            else
                            {
                                this.OnTouchMoved(hit.point, screenPosition - elementTouch.updatedScreenPosition);
                            }
                            // Stored only when the ray hits, so deltas accumulate across frames
                            // that miss.
                            elementTouch.updatedScreenPosition = screenPosition;
                        }
                    }
                    break;
                }
            case TouchPhase.Ended:
                {
                    if (elementTouch.type == ElementTouch.Type.Zoom)
                    {
                        //Оставшееся касание выходит из режима зума
                        for (int j = 0; j < this.touches.Length; j++)
                        {
                            // Every slot returns to Move, including the finger still down, and the
                            // ending touch raises no gesture event.
                            this.touches[j].type = ElementTouch.Type.Move;
                        }
                    }
                    else
                    {
                        ray = this.gameCamera.ScreenPointToRay(touch.screenPosition);
                        if (Physics.Raycast(ray, out hit, InteractiveElementController.DISTANCE))
                        {
                            if (elementTouch.element != null)
                            {
                                InteractiveElement elementUnderTouch = this.GetElementAtPoint(hit.point, hit.normal);
                                if (elementTouch.element == elementUnderTouch)
                                {
                                    // A movable element always counts as tapped when released over
                                    // itself. Others must end within maxTapDelta of the start.
                                    if (elementUnderTouch.movable || (elementTouch.startScreenPosition - touch.screenPosition).magnitude < this.maxTapDelta)
                                    {
                                        // tapCount above 1 means this release follows a repeat
                                        // touch inside TAP_DELAY.
                                        if (elementTouch.tapCount > 1)
                                        {
                                            OnElementDoubleTap(elementUnderTouch);
                                        }
                                        else
                                        {
                                            OnElementTap(elementUnderTouch);
                                        }
                                    }
                                    else
                                    {
                                        OnElementSelectionCancel(elementUnderTouch);
                                        this.OnTouchEnded(hit.point);
                                    }
                                }
                                else if (elementUnderTouch != null)
                                {
                                    // Dropped onto a different element: reports the dragged
                                    // element and the one under the finger.
                                    this.OnElementAssist(elementTouch.element, elementUnderTouch);
                                }
                                else
                                {
                                    // Dropped on empty ground: reports the element and the world
                                    // point.
                                    this.OnElementSwipe(elementTouch.element, hit.point);
                                }
                            }
                            else
                            {
                                // A short press without an element raises a tap, and touch ended
                                // fires either way.
                                if ((elementTouch.startScreenPosition - touch.screenPosition).magnitude < maxTapDelta)
                                {
                                    this.OnTap(hit.point);
                                }
                                this.OnTouchEnded(hit.point);
                            }
                        }
                    }
                    // Release keeps element and tapCount so the next Began can detect a repeat.
                    elementTouch.Release();
                    break;
                }
            case TouchPhase.Canceled:
                // A cancelled touch is reset without raising any event.
                elementTouch.Release();
                break;
        }
        return true;
    }

    void CancelSelection()
    {
        // Raises a per-element cancel for each held element and clears it, then raises
        // onSelectionCancel once.
        for (int i = 0; i < this.touches.Length; i++)
        {
            if (this.touches[i].element != null)
            {
                this.OnElementSelectionCancel(this.touches[i].element);
                this.touches[i].element = null;
            }
        }
        if (onSelectionCancel != null)
        {
            this.onSelectionCancel(this);
        }
    }

    void OnElementSelectionCancel(InteractiveElement element)
    {
        // Each raiser checks for null because an event with no subscribers is null.
        if (onElementSelectionCancel != null)
        {
            this.onElementSelectionCancel(element);
        }
    }

    void OnElementTouch(InteractiveElement element)
    {
        if (onElementTouch != null)
        {
            this.onElementTouch(element);
        }
    }

    void OnElementMoved(InteractiveElement element, Vector3 point)
    {
        if (onElementMoved != null)
        {
            this.onElementMoved(element, point);
        }
    }

    void OnElementAssist(InteractiveElement element, InteractiveElement target)
    {
        if (onElementAssist != null)
        {
            this.onElementAssist(element, target);
        }
    }

    void OnElementTap(InteractiveElement element)
    {
        if (onElementTap != null)
        {
            this.onElementTap(element);
        }
    }

    void OnElementDoubleTap(InteractiveElement element)
    {
        if (onElementDoubleTap != null)
        {
            this.onElementDoubleTap(element);
        }
    }

    void OnElementSwipe(InteractiveElement element, Vector3 point)
    {
        if (onElementSwipe != null)
        {
            this.onElementSwipe(element, point);
        }
    }

    void OnTap(Vector3 point)
    {
        if (onTap != null)
        {
            this.onTap(point);
        }
    }

    void OnTouchBegan(Vector3 point)
    {
        if (onTouchBegan != null)
        {
            this.onTouchBegan(point);
        }
    }

    void OnTouchMoved(Vector3 point, Vector2 delta)
    {
        if (onTouchMoved != null)
        {
            this.onTouchMoved(point, delta);
        }
    }

    void OnTouchEnded(Vector3 point)
    {
        if (onTouchEnded != null)
        {
            this.onTouchEnded(point);
        }
    }

    void OnMultiTouch(int count)
    {
        if (onMultiTouch != null)
        {
            this.onMultiTouch(count);
        }
    }

    void OnZoom(float delta)
    {
        // Positive when the fingers spread apart, negative when they pinch in, measured in pixels.
        if (onZoom != null)
        {
            this.onZoom(delta);
        }
    }
}

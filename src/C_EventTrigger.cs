/*
 * Routes Unity EventSystem callbacks on a GameObject to listeners grouped by event data type. Each
 * handler interface method maps its event to an enum value and passes it to one of three dispatch
 * methods. These invoke every entry in the matching list whose ID equals that value. Entries are
 * built in code by the static Add_ helpers, which attach the component on first use and append one
 * entry per call. The three lists are separate, so a listener hears only events whose data type
 * matches its list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class C_EventTrigger : MonoBehaviour,
    IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
    IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler,
    IScrollHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
{
    /// <summary>
    /// One UnityEvent subclass per event data type, each used as the callback type of one entry
    /// kind.
    /// </summary>
    [Serializable]
    public class C_TriggerEvent_BaseEvent : UnityEvent<BaseEventData> { }

    [Serializable]
    public class C_TriggerEvent_PointEvent : UnityEvent<PointerEventData> { }

    [Serializable]
    public class C_TriggerEvent_AxisEvent : UnityEvent<AxisEventData> { }



    #region C_Entry_BaseEvent
    [Serializable]
    public class C_Entry_BaseEvent
    {
        public C_TriggerType_Base eventID;
        public C_TriggerEvent_BaseEvent callback = new C_TriggerEvent_BaseEvent();
    }
    #endregion

    #region C_Entry_PointEvent
    [Serializable]
    public class C_Entry_PointEvent
    {
        /// <summary>
        /// Pointer entries start as PointerClick; base and axis entries keep their enum's default
        /// value.
        /// </summary>
        public C_TriggerType_Point eventID = C_TriggerType_Point.PointerClick;
        public C_TriggerEvent_PointEvent callback = new C_TriggerEvent_PointEvent();
    }
    #endregion


    #region C_Entry_AxisEvent
    [Serializable]
    public class C_Entry_AxisEvent
    {
        public C_TriggerType_Axis eventID;
        public C_TriggerEvent_AxisEvent callback = new C_TriggerEvent_AxisEvent();
    }
    #endregion


    /// <summary>
    /// The lists start null and are created on first read through the matching property.
    /// </summary>
    [FormerlySerializedAs("delegates")]
    private List<C_Entry_BaseEvent> m_Delegates_BaseEvent;
    private List<C_Entry_PointEvent> m_Delegates_PointEvent;
    private List<C_Entry_AxisEvent> m_Delegates_AxisEvent;

    /// <summary>
    /// Components are created through AddComponent, as the Add_ helpers do, so the constructor is
    /// not called directly.
    /// </summary>
    protected C_EventTrigger()
    {
    }

    /// <summary>
    /// The getter never returns null: a missing list, including one set to null through the setter,
    /// is replaced by an empty one on the next read.
    /// </summary>
    public List<C_Entry_BaseEvent> triggers_BaseEvent
    {
        get
        {
            if (m_Delegates_BaseEvent == null)
                m_Delegates_BaseEvent = new List<C_Entry_BaseEvent>();
            return m_Delegates_BaseEvent;
        }
        set { m_Delegates_BaseEvent = value; }
    }
    public List<C_Entry_PointEvent> triggers_PointEvent
    {
        get
        {
            if (m_Delegates_PointEvent == null)
                m_Delegates_PointEvent = new List<C_Entry_PointEvent>();
            return m_Delegates_PointEvent;
        }
        set { m_Delegates_PointEvent = value; }
    }

    public List<C_Entry_AxisEvent> triggers_AxisEvent
    {
        get
        {
            if (m_Delegates_AxisEvent == null)
                m_Delegates_AxisEvent = new List<C_Entry_AxisEvent>();
            return m_Delegates_AxisEvent;
        }
        set { m_Delegates_AxisEvent = value; }
    }

    private void Execute_BaseEvent(C_TriggerType_Base id, BaseEventData eventData)
    {
        // The count is read once before the loop, so an entry appended by a callback first fires
        // on the next event. Every matching entry fires in the order it was added, and entries
        // with a null callback are skipped.
        for (int i = 0, imax = triggers_BaseEvent.Count; i < imax; ++i)
        {
            var ent = triggers_BaseEvent[i];
            if (ent.eventID == id && ent.callback != null)
                ent.callback.Invoke(eventData);
        }
    }

    private void Execute_PointEvent(C_TriggerType_Point id, PointerEventData eventData)
    {
        for (int i = 0, imax = triggers_PointEvent.Count; i < imax; ++i)
        {
            var ent = triggers_PointEvent[i];
            if (ent.eventID == id && ent.callback != null)
                ent.callback.Invoke(eventData);
        }
    }

    private void Execute_AxisEvent(C_TriggerType_Axis id, AxisEventData eventData)
    {
        for (int i = 0, imax = triggers_AxisEvent.Count; i < imax; ++i)
        {
            var ent = triggers_AxisEvent[i];
            if (ent.eventID == id && ent.callback != null)
                ent.callback.Invoke(eventData);
        }
    }


    #region AxisEvent
    /// <summary>
    /// Move is the only event here that carries AxisEventData, so it is the only one that reaches
    /// the axis list.
    /// </summary>
    public virtual void OnMove(AxisEventData eventData)
    {
        Execute_AxisEvent(C_TriggerType_Axis.Move, eventData);
    }
    #endregion


    #region BaseEvent
    /// <summary>
    /// Selection, submit and cancel events carry only BaseEventData and go to the base list.
    /// </summary>
    public virtual void OnSelect(BaseEventData eventData)
    {
        Execute_BaseEvent(C_TriggerType_Base.Select, eventData);
    }
    public virtual void OnDeselect(BaseEventData eventData)
    {
        Execute_BaseEvent(C_TriggerType_Base.Deselect, eventData);
    }
    public virtual void OnUpdateSelected(BaseEventData eventData)
    {
        Execute_BaseEvent(C_TriggerType_Base.UpdateSelected, eventData);
    }
    public virtual void OnSubmit(BaseEventData eventData)
    {
        Execute_BaseEvent(C_TriggerType_Base.Submit, eventData);
    }
    public virtual void OnCancel(BaseEventData eventData)
    {
        Execute_BaseEvent(C_TriggerType_Base.Cancel, eventData);
    }
    #endregion

    #region PointEvent

    /// <summary>
    /// Every pointer, drag, drop and scroll event carries PointerEventData and goes to the pointer
    /// list. Each method passes a different enum value, so one entry listens to exactly one of
    /// them.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.PointerEnter, eventData);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.PointerExit, eventData);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.Drag, eventData);
    }

    public virtual void OnDrop(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.Drop, eventData);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.PointerDown, eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.PointerUp, eventData);
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.PointerClick, eventData);
    }

    public virtual void OnScroll(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.Scroll, eventData);
    }

    public virtual void OnInitializePotentialDrag(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.InitializePotentialDrag, eventData);
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.BeginDrag, eventData);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        Execute_PointEvent(C_TriggerType_Point.EndDrag, eventData);
    }
    #endregion




    /// <summary>
    /// Reuses the component already on the target or adds one, then appends a new entry whose fresh
    /// event holds the one listener. Calling it twice with the same type adds two entries, so the
    /// listener fires twice per event.
    /// </summary>
    public static void Add_BaseEvent(GameObject target, C_TriggerType_Base eventTriggerType, UnityAction<BaseEventData> callback)
    {
        C_EventTrigger triget = target.GetComponent<C_EventTrigger>();
        triget = triget ?? target.AddComponent<C_EventTrigger>();
        triget.triggers_BaseEvent = triget.triggers_BaseEvent ?? new List<C_EventTrigger.C_Entry_BaseEvent>();
        C_EventTrigger.C_Entry_BaseEvent entry = new C_EventTrigger.C_Entry_BaseEvent();
        entry.eventID = eventTriggerType;
        entry.callback = new C_EventTrigger.C_TriggerEvent_BaseEvent();
        entry.callback.AddListener(callback);
        triget.triggers_BaseEvent.Add(entry);
    }

    /// <summary>
    /// Same steps as Add_BaseEvent, for the pointer list; the type passed in overwrites the default
    /// PointerClick ID.
    /// </summary>
    public static void Add_PointEvent(GameObject target, C_TriggerType_Point eventTriggerType, UnityAction<PointerEventData> callback)
    {
        C_EventTrigger triget = target.GetComponent<C_EventTrigger>();
        triget = triget ?? target.AddComponent<C_EventTrigger>();
        triget.triggers_PointEvent = triget.triggers_PointEvent ?? new List<C_EventTrigger.C_Entry_PointEvent>();
        C_EventTrigger.C_Entry_PointEvent entry = new C_EventTrigger.C_Entry_PointEvent();
        entry.eventID = eventTriggerType;
        entry.callback = new C_EventTrigger.C_TriggerEvent_PointEvent();
        entry.callback.AddListener(callback);
        triget.triggers_PointEvent.Add(entry);
    }

    /// <summary>
    /// Same steps for the axis list; of the axis values, this component raises only Move.
    /// </summary>
    public static void Add_AxisEvent(GameObject target, C_TriggerType_Axis eventTriggerType, UnityAction<AxisEventData> callback)
    {
        C_EventTrigger triget = target.GetComponent<C_EventTrigger>();
        triget = triget ?? target.AddComponent<C_EventTrigger>();
        triget.triggers_AxisEvent = triget.triggers_AxisEvent ?? new List<C_EventTrigger.C_Entry_AxisEvent>();
        C_EventTrigger.C_Entry_AxisEvent entry = new C_EventTrigger.C_Entry_AxisEvent();
        entry.eventID = eventTriggerType;
        entry.callback = new C_EventTrigger.C_TriggerEvent_AxisEvent();
        entry.callback.AddListener(callback);
        triget.triggers_AxisEvent.Add(entry);
    }

}

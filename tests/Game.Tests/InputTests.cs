/*
 * Feeds touches through Demo.Touch, one frame per phase, and records the events that UIController
 * hands to the selection button and to the map's InteractiveElementController. Points are
 * converted to screen coordinates with either the main camera or the UI camera. The tests fix
 * event order, which listener takes a touch, and the drag, tap and pinch rules.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Touches queued on Input reach the listeners through UIController in the next frame.
/// </summary>
public class InputTests
{
    /// <summary>
    /// An empty ground spot; its world position reappears as "12,4" in the swipe and tap events.
    /// </summary>
    static readonly Vector3 Ground = new Vector3(12, 0, 4);

    /// <summary>
    /// A began frame, then an ended frame at the same point moved by shift.
    /// </summary>
    static void Tap(Vector2 point, Vector2 shift = default(Vector2))
    {
        Demo.Touch(0, point, TouchPhase.Began);
        Demo.Touch(0, point + shift, TouchPhase.Ended);
    }

    static Vector2 OnMap(Vector3 point) => Camera.main.WorldToScreenPoint(point);

    static Vector2 OnUI(Component element) => Object.FindObjectOfType<UIController>().uiCamera.WorldToScreenPoint(element.transform.position);

    [Fact]
    public void TapOnSelectionButtonClicksItAndTapsOnUnitRaiseTapThenDoubleTap()
    {
        Demo.Start();
        var button = UIController.Find<HUD>().selectionButton;
        var map = InteractiveElementController.Find();
        var events = new List<string>();
        button.onClicked += b => events.Add("clicked " + (b == button));
        map.onTouchBegan += p => events.Add("began");
        map.onElementTouch += e => events.Add("touch");
        map.onElementTap += e => events.Add("tap");
        map.onElementDoubleTap += e => events.Add("double");
        var walker = OnMap(Demo.UnitNear(Demo.player, 8, 2.5f).position);

        Tap(OnUI(button));
        Tap(walker);
        Tap(walker);
        // The button tap reaches only the button. The first unit tap gives touch, began and tap.
        // The second, within the delay, gives began and double, with no touch or single tap.
        Assert.Equal(new[] { "clicked True", "touch", "began", "tap", "began", "double" }, events);

        // Past the double-tap delay a tap is a single one again.
        events.Clear();
        // Waiting 0.6 seconds lets the double-tap delay run out.
        FrameLoop.Run(0.6f);
        Tap(walker);
        Assert.Equal(new[] { "touch", "began", "tap" }, events);
    }

    [Fact]
    public void TouchGoesToHighestOrderListenerThatTakesItAndItsLaterPhasesFollow()
    {
        Demo.Start();
        var button = UIController.Find<HUD>().selectionButton;
        var map = InteractiveElementController.Find();
        int clicks = 0, began = 0, ended = 0;
        button.onClicked += b => clicks++;
        map.onTouchBegan += p => began++;
        map.onTouchEnded += p => ended++;

        Demo.Touch(0, OnMap(Ground), TouchPhase.Began);
        Demo.Touch(0, OnUI(button), TouchPhase.Ended);
        // A touch that began on the map stays with the map even when it ends over the button, so
        // there is no click.
        Assert.Equal((0, 1, 1), (clicks, began, ended));

        // A disabled or selected button refuses the touch, and the map below takes it.
        button.disable = true;
        Tap(OnUI(button));
        button.disable = false;
        button.selected = true;
        Tap(OnUI(button));
        button.selected = false;
        Tap(OnUI(button));
        // The disabled and selected taps reach the map, giving two of the three began events; only
        // the final, normal tap clicks.
        Assert.Equal((1, 3), (clicks, began));
    }

    [Fact]
    public void DragsSwipeAssistOrCancelAndOnlyShortTouchesTap()
    {
        Demo.Start();
        var map = InteractiveElementController.Find();
        var walker = Demo.UnitNear(Demo.player, 8, 2.5f);
        var flyer = Demo.UnitNear(Demo.player, 3, 4);
        var events = new List<string>();
        map.onElementMoved += (e, p) => events.Add("moved");
        map.onElementSwipe += (e, p) => events.Add("swipe " + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.z));
        map.onElementAssist += (e, t) => events.Add("assist " + (e == walker && t == flyer));
        map.onElementSelectionCancel += e => events.Add("cancel");
        map.onTap += p => events.Add("tap " + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.z));
        map.onTouchMoved += (p, d) => events.Add("map moved");

        // The player's units are movable: a drag moves one, ending on empty ground swipes, on a unit assists.
        Demo.Touch(0, OnMap(walker.position), TouchPhase.Began);
        Demo.Touch(0, OnMap(Ground), TouchPhase.Moved);
        Demo.Touch(0, OnMap(Ground), TouchPhase.Ended);
        // The tap's shift moves its end from the walker to the flyer on screen, making an assist
        // of walker onto flyer.
        Tap(OnMap(walker.position), OnMap(flyer.position) - OnMap(walker.position));
        Assert.Equal(new[] { "moved", "swipe 12,4", "assist True" }, events);

        // An enemy unit is not: moving off it beyond the tap distance cancels the selection.
        events.Clear();
        var scout = OnMap(Demo.UnitNear(Demo.enemy, 17, 13).position);
        Demo.Touch(0, scout, TouchPhase.Began);
        // A 300-pixel move from an enemy unit, which cannot be moved, cancels its selection.
        Demo.Touch(0, scout + new Vector2(300, 0), TouchPhase.Moved);
        Demo.Touch(0, scout + new Vector2(300, 0), TouchPhase.Ended);
        // A 2-pixel shift stays within tap distance while 300 pixels does not, so only one tap at
        // 12,4 is expected.
        Tap(OnMap(Ground), new Vector2(2, 0));
        Tap(OnMap(Ground), new Vector2(300, 0));
        Assert.Equal(new[] { "cancel", "map moved", "tap 12,4" }, events);
    }

    [Fact]
    public void SecondFingerCancelsSelectionAndZooms()
    {
        Demo.Start();
        var map = InteractiveElementController.Find();
        var events = new List<string>();
        map.onMultiTouch += c => events.Add("multi " + c);
        map.onZoom += z => events.Add("zoom " + Mathf.Round(z));
        map.onElementSelectionCancel += e => events.Add("cancel");
        map.onSelectionCancel += c => events.Add("selection cancel");
        var first = OnMap(Demo.UnitNear(Demo.player, 8, 2.5f).position);
        var second = first + new Vector2(100, 0);

        Demo.Touch(0, first, TouchPhase.Began);
        // A second finger cancels both the element selection and the selection, then reports two
        // touches.
        Demo.Touch(1, second, TouchPhase.Began);
        Demo.Touch(1, second + new Vector2(50, 0), TouchPhase.Moved);
        Demo.Touch(1, second, TouchPhase.Moved);
        // Zoom reports the change in distance between the fingers: 100 to 150 pixels gives 50, and
        // back gives -50.
        Assert.Equal(new[] { "cancel", "selection cancel", "multi 2", "zoom 50", "zoom -50" }, events);

        // With one finger lifted the other no longer zooms.
        Demo.Touch(0, first, TouchPhase.Ended);
        Demo.Touch(1, second + new Vector2(50, 0), TouchPhase.Moved);
        // Still five events, so the lone finger's move raised no zoom.
        Assert.Equal(5, events.Count);
    }
}

/*
 * Schedules callbacks by game time. A TimePoint holds a time, a callback and an optional int or
 * object payload. TimeLine keeps one static list sorted by ascending time, and UpdateTimer runs
 * every point that is due, in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimePoint {
	public float time;
	public	int i;
	public	object obj;
	public TimeLineFuction exFunc;
	public TimePoint (float onTime, TimeLineFuction FunctionToExecute, object setObj, int index) : this(onTime,FunctionToExecute,index) {
		obj=setObj;
		}
	public TimePoint (float onTime, TimeLineFuction FunctionToExecute, int index) : this(onTime, FunctionToExecute) {
		i = index;
		}
	public TimePoint (float onTime, TimeLineFuction FunctionToExecute, object setObj) : this(onTime, FunctionToExecute) {
		obj=setObj;
		}
	public TimePoint (float onTime, TimeLineFuction FunctionToExecute) {
		time = onTime;
		exFunc = FunctionToExecute;
		}
	}

public class TimeLine {
	private static LinkedList<TimePoint> timePoints = new LinkedList<TimePoint>();

	public static int totalPoints {
		get {return timePoints.Count;}
		}
	public static float deltaTime {
		get {return 0.0001f;}
		}
	public static void AddPoint(float time, TimeLineFuction funcToEx) {
		AddPoint(new TimePoint(time,funcToEx));
		}
	public static void AddPoint(float time, TimeLineFuction funcToEx, int index) {
		AddPoint(new TimePoint(time,funcToEx,index));
		}
	public static void AddPoint(float time, TimeLineFuction funcToEx, object setObjTo) {
		AddPoint(new TimePoint(time,funcToEx,setObjTo));
		}
	public static void AddPoint(TimePoint newPoint) {
		LinkedListNode<TimePoint> pointer = timePoints.First;
		if (pointer == null) { timePoints.AddFirst(newPoint); return;}
		// Skips points at or before the new time, so equal times run in insertion order: adding 2
		// to 1,2,2,3 lands after the second 2.
		while (pointer.Value.time<=newPoint.time && pointer.Next!=null) {
			pointer=pointer.Next;
			}
		if (pointer.Value.time>newPoint.time) { timePoints.AddBefore(pointer,newPoint);}
		else {timePoints.AddAfter(pointer,newPoint);}
		}
	public static void AddLastPoint(TimeLineFuction funcToEx) {
		LinkedListNode<TimePoint> pointer = timePoints.Last;
		TimePoint newPoint;
		// Goes 0.0001 after the current last point, or at the current time if the list is empty.
		if (pointer == null) { newPoint=new TimePoint(Time.time, funcToEx);} else {newPoint=new TimePoint(pointer.Value.time+deltaTime, funcToEx);}
		timePoints.AddLast(newPoint);
		}
	public static void AddFirstPoint(TimeLineFuction funcToEx) {
		// Time 0 is always due, and this point goes ahead of everything already queued.
		timePoints.AddFirst(new TimePoint(0,funcToEx));
		}

	private static TimePoint activePoint;
	public static void UpdateTimer() {
		// Expects at least one queued point. When the list empties, it calls
		// Engine.activeObject.Update() and stops.
		while (timePoints.First.Value.time<=Time.time) {
			activePoint=timePoints.First.Value;
			// The point is removed before it runs, so its callback can queue new points; any that
			// are already due run in this same call.
			timePoints.RemoveFirst();
			activePoint.exFunc(activePoint);
			if (timePoints.Count==0) {Engine.activeObject.Update(); break;}
		}
	}
	public static	void Clear() {
		timePoints=new LinkedList<TimePoint>();
		}
}

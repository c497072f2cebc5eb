/*
 * Builds a small SortedList on start and prints its values in key order: 1, 3, 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MySortedList : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		SortedList<int, int> testSortedList = new SortedList<int, int>();
		testSortedList.Add(1,1);
		testSortedList.Add(3,2);
		testSortedList.Add(2,3);
		foreach (int i in testSortedList.Values)
			print(i);
	}
}

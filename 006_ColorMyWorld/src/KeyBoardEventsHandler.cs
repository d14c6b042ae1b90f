using UnityEngine;

/// <summary>The persistent object that turns the phone's keys into game actions.</summary>
public class KeyBoardEventsHandler : MonoBehaviour
{
}

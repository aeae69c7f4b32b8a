/*
 * An empty component that declares no fields, methods or Unity callbacks.
 */
using UnityEngine;
using WelbeVel.LoadingScreen;
using WelbeVel.InfoScreens.Api;
using WelbeVel.InfoScreens.Impl;
using WelbeVel.States.Impl;

public class StartFakeLoading : MonoBehaviour 
{}

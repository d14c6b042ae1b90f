/*
 * Builds the gallery page through a chain driven by the integer ReactiveProperty stateValue. Start
 * sets it to Ready, which creates the theme buttons. ThemeReady creates one page set from the
 * theme scroll's galleryDataList. ThemePageReady selects the button for the stored gallery theme
 * index and sets the scene manager to Ready.
 */
using AssetBundleBrowser.AssetBundlePacker;
using System;
using DG.Tweening;
using DG.Tweening.Core;
using Game.ColoringMyWorld.CSScripts.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
public class UI_GalleryPage : MonoBehaviour
{
    public UI_ThemeScroll uiThemeScroll; //创建按钮
    public UI_ThemePageScroll uiThemePageScroll; //创建页面
    
    public enum StateEnum
    {
        Ready = 1,
        ThemeReady = 2,
        ThemePageReady = 3
    }
    /// <summary>The theme scroll's names: its icons are made (ThemeReady), its pages are made (ThemePageReady).</summary>
    public enum State
    {
        Create_Theme_Icon = StateEnum.ThemeReady,
        Create_Theme_Part = StateEnum.ThemePageReady
    }

    public ReactiveProperty<int> stateValue;
    void Awake ()
    {
        this.stateValue = new ReactiveProperty<int>();
        // UniRx emits the current value 0 on subscribe, which matches no branch. AddTo ties the
        // subscription to this component's lifetime.
        this.stateValue.Subscribe (value =>
        {
            if(value == (int)UI_GalleryPage.StateEnum.Ready)
            {
                print("StateEnum.Ready");
                this.uiThemeScroll.Create();
            }
            else if(value == (int)UI_GalleryPage.StateEnum.ThemeReady)
            {
                print("StateEnum.ThemeReady");
                uiThemePageScroll.CreatePage(this.uiThemeScroll.galleryDataList);
            }
            else if(value == (int)UI_GalleryPage.StateEnum.ThemePageReady)
            {
                print("StateEnum.ThemePageReady");
                this.uiThemeScroll.SetButtonStatus(LockManager.gallery_ThemeIndex);
                ImageListSceneManager.Instance.stateValue.Value = (int)ImageListSceneManager.StateEnum.Ready;
            }
        }).AddTo(this);
    }

    // Use this for initialization
    void Start ()
    {
        // Starts the chain; Awake's subscription already exists.
        this.stateValue.Value = (int)UI_GalleryPage.StateEnum.Ready;
    }
}
}

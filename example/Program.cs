// The start: the Unity player's host part for this game and nothing more. It sets the stand-in's
// folders, starts the game-server stand-in and points the game's server setting at it, names the root
// components of each scene the code loads, loads the start scene and runs frames. It reads input
// commands, one a line, from standard input or from the file named as its argument:
//   send Type.Method args   calls what a scene wires to a button or pointer event on the live
//                           component of that type (Type#2.Method for the second one)
//   set Type.field value    sets a public field of the live component (or of the game's service
//                           of that type, made if none is yet), as the inspector did
//   scene VNScene 1         loads the named scene (the rest of the line), as opening and playing
//                           it in the editor did
//   key Escape              presses a key for one frame
//   wait 2                  runs two seconds of frames
//   show                    prints the text of every active Text
//   pause                   pauses the application and resumes it (OnApplicationPause true, then false)
//   quit                    ends, calling OnApplicationQuit
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "PlayerData");
        using (GameServer server = StartServer(Path.Combine(data, "..", "ServerData")))
        {
            Start(data);
            using (TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In)
            {
                string line;
                while (!Host.QuitRequested && (line = input.ReadLine()) != null)
                    Command(line, Console.Out);
            }
            if (!Host.QuitRequested) Host.Quit();
        }
        return 0;
    }

    /// <summary>Starts the server stand-in and sets the game's server settings to it.</summary>
    public static GameServer StartServer(string folder, string content = null)
    {
        GameServer server = new GameServer(folder, content);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        Environment.SetEnvironmentVariable("GAME_SERVER_SALT", server.Salt);
        Environment.SetEnvironmentVariable("GAME_SERVER_KEY", server.Key);
        Environment.SetEnvironmentVariable("GAME_SERVER_IV", server.IV);
        return server;
    }

    /// <summary>Sets the folders, describes the scenes and loads the first one.</summary>
    public static void Start(string persistentDataPath)
    {
        Host.Start(persistentDataPath);
        Host.Scenes = Scene;
        Host.LoadScene("MobileStartScene");
    }

    /// <summary>The root components of each scene the code loads, in the stand-in's view format.</summary>
    public static string[] Scene(string name)
    {
        switch (name)
        {
            case "MobileStartScene":
                return new[]
                {
                    "SceneStarter"
                        + " m_GimmickObjects=SkeletonAnimation{_animationName=GlassBreak},SkeletonAnimation{_animationName=GhostGlitch},"
                        + "SkeletonAnimation{_animationName=FallingCross},RunningCatScript{m_MoveSpeed=2}+MeshRenderer,"
                        + " m_extraCanvas=!VNExtras{m_ExtrasButtons=Button{m_Interactable=false;m_OnClick=VNExtras.ExtrasButtonSelected(0)}+Image+Text{m_Text=Music_Room},"
                        + "Button{m_OnClick=VNExtras.ExtrasButtonSelected(1)}+Image+Text{m_Text=Trailer},Button+Image+Text{m_Text=Achievements},"
                        + "Button+Image+Text{m_Text=Credits},Button{m_OnClick=VNExtras.ExtrasButtonSelected(4)}+Image+Text{m_Text=Letter};"
                        + "m_ExtrasPanels=!MusicRoom{m_CategoryButtonTemplate=!SongButton{m_glowImage=!Image}+Text;m_SongButtonTemplate=!SongButton{m_glowImage=!Image}+Text;"
                        + "m_Image=Image;m_Warning=!Text{m_Text=Song_file_not_found}},-,"
                        + "!VNAchievementScript{m_AchievementButton=!VNAchievementsValues{m_LockedSprite=Locked}+Button+Image;m_AchievementName=Text;m_AchievementDesc=Text;"
                        + "m_AchievementIcon=Image;m_LockedAchievementIcon=Locked},-,-}"
                        + " m_galleryCanvas=!VNGallery{m_CategoryButtons=Button{m_OnClick=VNGallery.SelectCategory(0)}+Image+Text{m_Text=Backgrounds},"
                        + "Button{m_OnClick=VNGallery.SelectCategory(1)}+Image+Text{m_Text=Items},Button{m_OnClick=VNGallery.SelectCategory(2)}+Image+Text{m_Text=CG},"
                        + "Button{m_OnClick=VNGallery.SelectCategory(3)}+Image+Text{m_Text=Epilogue};"
                        + "m_CategoryPanels=!VNGalleryScript{m_CurrentBatch=9;m_glowImg=1;m_glowIds=9;m_SingleImage=VNGalleryImage{m_Padlock=Text{m_Text=Locked}}},"
                        + "!VNGalleryScript{m_CurrentBatch=16;m_glowImg=1;m_glowIds=16;m_SingleImage=VNGalleryImage{m_Padlock=Text{m_Text=Locked}}},"
                        + "!VNGalleryScript{m_glowImg=2;m_glowIds=0,1;m_SingleImage=VNGalleryImage{m_Padlock=Text{m_Text=Locked}};m_SelectionButtons="
                        + "UnlockableButtonScript{m_CanvasGroup=@}+CanvasGroup+VNGallerySelectorScript{batchNo=0}+Text{m_Text=Chapter_1},"
                        + "UnlockableButtonScript{m_CanvasGroup=@}+CanvasGroup+VNGallerySelectorScript{batchNo=1}+Text{m_Text=Chapter_2}},"
                        + "!VNEndings{m_glowImg=1;m_SelectionButtons=UnlockableButtonScript{m_CanvasGroup=@}+CanvasGroup+Text{m_Text=Chapter_1};"
                        + "m_SingleImage=VNEndingsImage{m_TextComponent=Text;m_Padlock=Text{m_Text=Locked}}};"
                        + "m_VNBGGalleryScript=@m_CategoryPanels0;m_VNItemGalleryScript=@m_CategoryPanels1;m_VNBChapterGalleryScript=@m_CategoryPanels2}",
                    "MainMenuController m_ContinueButton=Button{m_OnClick=MainMenuController.OnButtonClick(0)}+Text{m_Text=Continue} m_UpdateButton=Button+Text{m_Text=Update}"
                        + " m_SoundToggle=Toggle+Button{m_OnClick=MainMenuController.OnSoundToggleClick}"
                        + " m_ShopNotification=! m_UpdateNotification=! m_Banner=!PromotionalBannerController",
                    "VNToastScript m_SingleNotification=!VNToastSingleNotifScript",
                    "Text m_Text=New_Game", "Text m_Text=Load", "Text m_Text=Options", "Text m_Text=Gallery",
                    "Text m_Text=Extras", "Text m_Text=Shop", "Text m_Text=Exit",
                };
            case "MobileVNScene":
                return new[]
                {
                    "VNManager m_cameraShakeScript=Camera+CameraShake",
                    "VNUIManager"
                        + " m_VNJournal=!JournalController{m_CanvasGroup=CanvasGroup+TweenFade{enabled=false};m_FadeTime=0.2;m_JournalSectionControls="
                        + "JournalDefaultButtonScript+TweenFade{enabled=false}+CanvasGroup,TweenFade{enabled=false}+CanvasGroup,JournalDefaultButtonScript+TweenFade{enabled=false}+CanvasGroup"
                        + ";m_JournalSequenceButtons=2;m_JournalSides=2;m_JournalContents=Text,Text+JournalTimelineHeader{m_NewIndicator=!Text{m_Text=New}};m_JournalImage=Image"
                        + ";m_EMansionImage=Image;m_EMansionText=Text;m_ProfilePortrait=Image;m_ProfileName=Text;m_ProfileBio=Text;m_ProfileDesc=Text;m_ProfileFoot=Image"
                        + ";m_PageFlip=Image+UIFrameByFrameAnimation{enabled=false;m_Frames=2;m_SecondsForNextFrame=0.1};m_BookMark=TweenFade{enabled=false}"
                        + ";m_SectionNewTexts=3;m_TimelineNewTexts=1;m_ProfileNewTexts=1}"
                        + " m_VNBranchTree=BranchTreeController{m_ChapterTreeTemplate=!BranchTreeChapterScript{m_branchTreeIconImage=13;"
                        + "lineTemplate=!Image+BranchTreeIconScript;iconTemplate=!Image+BranchTreeIconScript};m_AvatarSheet=7;m_Buttons=7;m_glowImages=7}+Canvas+GraphicRaycaster"
                        + " m_backlog=!VNBacklogText{m_backlogText=Text;m_backlogSpeechText=VNBacklogSpeechScript}",
                    "VNDialogController m_TextBoxTemporary=!Text m_TextBoxContainer= m_PhoneCall=!VNPhoneCallScript m_VisualQue=!",
                    "VNSideBarScript SkipHighlight=! AutoHighlight=! NextLineQue=! NewRelationshipTextObject=! NewJournalTextObject=!",
                    "VNToastScript m_SingleNotification=!VNToastSingleNotifScript",
                    "AutoSkipButtonScript m_WhatButtonIsThis=AutoNext",
                    "AutoSkipButtonScript m_WhatButtonIsThis=Skip",
                };
            case "EndGameScene":
                return new[] { "EndOfGameScript" };
            case "VNScene 1":
                // The story scene of a route test run (TestService.onTest).
                return Scene("MobileVNScene");
            case "ScriptScannerScene":
                return new[] { "ScriptScanner start=1 end=1" };
            case "VATestScene":
                return new[]
                {
                    "VNManager enabled=false",
                    "VNUIManager m_VNBranchTree=!BranchTreeController m_backlog=!VNBacklogText",
                    "VNDialogController m_TextBoxTemporary=!Text",
                    "VNSideBarScript NextLineQue=!",
                    "VATestControl m_characterVoiceData={Characters={name=Isabella;VoiceFiles="
                        + "{name=CH2S1\\_ISABELLA\\_001;type=Low},{name=CH2S1\\_ISABELLA\\_001;type=Normal},"
                        + "{name=CH2S1\\_ISABELLA\\_001;type=NormalShout},{name=CH2S1\\_ISABELLA\\_001;type=Shout}}}",
                };
            case "SpineFaceTestScene":
                return new[] { "SkeletonAnimation+testScript m_skeletonDataAsset={skeletonJSON=Spine/FaceTest}" };
            default:
                return null;
        }
    }

    public static void Command(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        switch (words[0])
        {
            case "send":
                try { Send(words[1], words.Skip(2).ToArray()); }
                catch (ArgumentException e) { output.WriteLine(e.Message); }
                Host.Step();
                break;
            case "click":
                string label = line.Trim().Substring(6).Trim();
                UnityEngine.UI.Button button = Host.Behaviours().OfType<UnityEngine.UI.Button>()
                    .LastOrDefault(b => b.isActiveAndEnabled && b.GetComponentInChildren<UnityEngine.UI.Text>()?.text == label);
                if (button == null || !button.IsInteractable()) output.WriteLine("No button " + label + " can be pressed now");
                else try { button.onClick.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                Host.Step();
                break;
            case "set":
                try { Set(words[1], words[2]); }
                catch (ArgumentException e) { output.WriteLine(e.Message); }
                break;
            case "scene": Host.LoadScene(line.Trim().Substring(6).Trim()); break;
            case "key": Host.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
            case "wait": Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
            case "show": foreach (string text in Texts()) output.WriteLine(text); break;
            case "pause": Host.Pause(true); Host.Step(); Host.Pause(false); Host.Step(); break;
            case "quit": Host.Quit(); break;
            default: output.WriteLine("unknown command: " + words[0]); break;
        }
    }

    /// <summary>Calls the method on the live component, as a button or pointer event in the scene would.</summary>
    public static object Send(string target, params string[] args)
    {
        string[] parts = target.Split('.');
        MonoBehaviour component = Live(parts[0]);
        string typeName = component.GetType().Name;
        MethodInfo method = null;
        for (Type t = component.GetType(); t != null && method == null; t = t.BaseType)
            method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == args.Length);
        if (method == null) throw new ArgumentException(typeName + " has no public method " + parts[1] + " taking " + args.Length + " arguments");
        object[] values = method.GetParameters().Select((p, i) => Parse(p.ParameterType, args[i])).ToArray();
        if (Host.IsBlocked(component, method.Name, values)) throw new ArgumentException("The button for " + target + " can't be pressed now");
        try
        {
            object result = method.Invoke(component, values);
            if (result is IEnumerator routine) component.StartCoroutine(routine);
            return result;
        }
        catch (TargetInvocationException e)
        {
            // As Unity's event system does, the exception is logged and the frame goes on.
            Debug.LogException(e.InnerException);
            return null;
        }
    }

    /// <summary>Sets the public field of the live component, as the inspector did.</summary>
    public static void Set(string target, string value)
    {
        string[] parts = target.Split('.');
        // A service of the game that nothing has asked for yet is made as the game makes it on first use.
        Type service = typeof(ObriTro.CSingleton).Assembly.GetType(parts[0]);
        object component = service != null && typeof(ObriTro.CSingleton).IsAssignableFrom(service)
            ? typeof(ObriTro.Service).GetMethod("Get").MakeGenericMethod(service).Invoke(null, null) : Live(parts[0]);
        FieldInfo field = component.GetType().GetField(parts[1]);
        if (field == null) throw new ArgumentException(component.GetType().Name + " has no public field " + parts[1]);
        field.SetValue(component, Parse(field.FieldType, value));
    }

    /// <summary>The live component of the type (Type#2 for the second one).</summary>
    static MonoBehaviour Live(string typeName)
    {
        int index = 1;
        int hash = typeName.IndexOf('#');
        if (hash >= 0)
        {
            index = int.Parse(typeName.Substring(hash + 1));
            typeName = typeName.Substring(0, hash);
        }
        MonoBehaviour component = Host.Behaviours().Where(b => b.GetType().Name == typeName && b.isActiveAndEnabled).Skip(index - 1).FirstOrDefault();
        if (component == null) throw new ArgumentException("No live " + typeName + " (#" + index + ")");
        return component;
    }

    static object Parse(Type type, string value)
    {
        if (type == typeof(string)) return value;
        if (type.IsEnum) return Enum.Parse(type, value, true);
        if (type == typeof(UnityEngine.EventSystems.PointerEventData)) return new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The text of every active Text, in the order the texts were made.</summary>
    public static IEnumerable<string> Texts()
    {
        return Host.Behaviours().OfType<UnityEngine.UI.Text>()
            .Where(t => t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text)).Select(t => t.text);
    }
}

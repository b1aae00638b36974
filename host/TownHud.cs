using System;
using System.Linq;
using Boomtown;
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// A town's interface under one canvas: the HUD with its buttons, the action bar and every
    /// Game.UI panel, the pause, help, victory, defeat and end screens, and (under an inactive
    /// "Templates" object) the copies' templates. Buttons the editor wired carry their handlers as
    /// listeners; the host clicks them by name (Pause, Help, Restart, Quit, Draw, Holster, Reload,
    /// Stop, Dive, Tactics, Resume, Manual, CloseHelp; the squad cards Avatar0.. and perk buttons
    /// Perk0PocketSand.. that AvatarManager makes). The help overlay's figures (HelpOutlaw, HelpLawman,
    /// HelpTownsfolk) take the pointer.
    /// </summary>
    public static class TownHud
    {
        public static void Build(Camera camera)
        {
            Transform canvas = Host.Build.Object("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler)).transform;
            Transform templates = Host.Build.Object("Templates", canvas).transform;
            templates.gameObject.SetActive(false);
            var input = camera.GetComponent<PlayerInput>();

            var fade = Host.Build.Object("FadeIn", canvas, typeof(Image), typeof(FadeIn));
            var drag = Host.Build.Object("DragSelection", canvas, typeof(Image), typeof(DragSelection)).GetComponent<DragSelection>();
            Wire(drag, "m_scaler", canvas.GetComponent<CanvasScaler>());
            Host.Build.Set(input, "m_dragSelection", drag);

            // Screens first: the HUD's buttons open them.
            var pause = Panel<PauseMenu>("PauseMenu", canvas);
            var help = Panel<HelpScreen>("HelpScreen", canvas);
            Wire(help, "m_reveal", help.GetComponent<ScreenReveal>());
            NewButton("Resume", pause.transform, pause.Disable);
            NewButton("Manual", help.transform, help.ManualPrompt);
            NewButton("CloseHelp", help.transform, help.Disable);
            BuildHelpFigures(help);
            BuildVictory(canvas);
            var defeat = Panel<DefeatScreen>("DefeatScreen", canvas);
            Wire(defeat, "m_reveal", defeat.GetComponent<ScreenReveal>());
            BuildEnd(canvas, templates);

            var hud = Host.Build.Object("HUD", canvas, typeof(CanvasGroup), typeof(HUD)).GetComponent<HUD>();
            Wire(hud, "m_canvasGroup", hud.GetComponent<CanvasGroup>());
            GameObject prompt = Host.Build.Get<Dialog>(hud, "m_modalPrompt").gameObject;
            prompt.name = "ModalPrompt";
            prompt.SetActive(false);
            NewButton("Pause", hud.transform, pause.Enable);
            var helpButton = NewButton("Help", hud.transform, help.Enable).AddComponent<HelpButtonFlash>();
            Host.Build.Set(help, "m_buttonFlash", helpButton);
            NewButton("Restart", hud.transform, hud.RestartMission);
            NewButton("Quit", hud.transform, hud.QuitMission);

            var tactical = Host.Build.Add<TacticalHUD>("TacticalHUD", hud.transform);
            Host.Build.Set(tactical, "m_fogEffect", camera.GetComponent<Desaturate>());
            Wire(tactical, "m_vignette", camera.GetComponent<CameraFilterPack_TV_Vignetting>());
            Looks(tactical);
            Transform bar = Host.Build.Add<ActionBar>("ActionBar", hud.transform).transform;
            NewButton("Draw", bar, input.Draw);
            NewButton("Holster", bar, input.Holster);
            NewButton("Reload", bar, input.Reload);
            NewButton("Stop", bar, input.Stop);
            NewButton("Dive", bar, input.Dive);
            NewButton("Tactics", bar, tactical.ToggleTactics);

            // The squad cards and their talent buttons.
            var avatars = Host.Build.Add<AvatarManager>("Squad", hud.transform);
            Wire(avatars, "m_avatarContainer", avatars.transform);
            var avatar = Host.Build.Object("AvatarTemplate", templates, typeof(Button), typeof(PipeAvatar)).GetComponent<PipeAvatar>();
            Wire(avatar, "m_button", avatar.GetComponent<Button>());
            Host.Build.Set(avatars, "m_avatarTemplate", avatar);
            Host.Build.Set(avatars, "m_perkTemplate", Host.Build.Add<PipePerk>("PerkTemplate", templates));

            // The objective list; each row copies the default item.
            var list = Host.Build.Object("ObjectiveList", hud.transform, typeof(ListViewIcons), typeof(ObjectiveListRef)).GetComponent<ListViewIcons>();
            GameObject row = Host.Build.Object("Objective", list.transform, typeof(RectTransform), typeof(ScreenReveal), typeof(ListViewIconsItemComponent));
            Host.Build.Add<ObjectiveSubtext>("Subtext", row.transform);
            Wire(list, "DefaultItem", row.GetComponent<ListViewIconsItemComponent>());

            Host.Build.Add<ObjectiveBanner>("ObjectiveBanner", hud.transform);
            Host.Build.Add<ObjectiveTimer>("ObjectiveTimer", hud.transform);
            Host.Build.Add<TipManager>("Tip", hud.transform);
            foreach (Type type in new[] { typeof(BonusBanner), typeof(NicknameBanner) }) {
                Component banner = Host.Build.Object(type.Name, hud.transform, typeof(CanvasGroup), type).GetComponent(type);
                Wire(banner, "m_canvasGroup", banner.GetComponent<CanvasGroup>());
            }
            TownRenown.WireNicknameBanner(hud.GetComponentInChildren<NicknameBanner>());

            // Markers over the characters, and the wanted posters.
            var pois = Host.Build.Add<POIManager>("POIs", canvas);
            Host.Build.Set(pois, "m_characterPOITemplate", Host.Build.Add<CharacterPOI>("POITemplate", templates));
            var widgets = Host.Build.Add<CharacterWidgetManager>("CharacterWidgets", canvas);
            Host.Build.Set(widgets, "m_template", Host.Build.Object("WidgetTemplate", templates, typeof(RectTransform), typeof(CharacterWidget)).GetComponent<CharacterWidget>());
            var wanted = Host.Build.Add<WantedManager>("Wanted", canvas);
            Host.Build.Set(wanted, "m_template", Host.Build.Object("WantedTemplate", wanted.transform, typeof(RectTransform), typeof(CanvasGroup), typeof(WantedWidget)).GetComponent<WantedWidget>());
        }

        /// <summary>
        /// The help overlay's figures: hovering one (CharacterHelp) shows its text in place of the
        /// default line.
        /// </summary>
        static void BuildHelpFigures(HelpScreen help)
        {
            Host.Build.Set(help, "m_defaultCharacterHelpString", "Point at a figure to learn who they are.");
            var figures = new[] {
                new[] { "HelpOutlaw", "Your gang. Select them, move them into cover and mark their targets." },
                new[] { "HelpLawman", "Sheriffs, deputies, marshals and posses fight the gang when they see a threat." },
                new[] { "HelpTownsfolk", "Townsfolk flee, surrender or fetch the sheriff when they see a threat." },
            };
            foreach (string[] figure in figures) {
                GameObject go = Host.Build.Object(figure[0], help.transform, typeof(Image), typeof(_2dxFX_Outline), typeof(CharacterHelp));
                Host.Build.Set(go.GetComponent<CharacterHelp>(), "m_text", figure[1]);
            }
        }

        /// <summary>
        /// What the editor set on the HUD's looks: the pre-game line, the vignette off until tactics
        /// mode is entered, the fog untinted out of tactics mode and tinted in it, and the interface
        /// colours of the squad cards and objective rows.
        /// </summary>
        static void Looks(TacticalHUD tactical)
        {
            Host.Build.Get<TMPro.TMP_Text>(tactical, "m_preGameText").text = "Press <b>SPACEBAR</b> to begin";
            Host.Build.Get<Behaviour>(tactical, "m_vignette").enabled = false;
            Host.Build.Set(tactical, "m_normalFogColor", Color.white);
            Host.Build.Set(tactical, "m_tacticalFogColor", new Color(0.6f, 0.7f, 0.9f, 1f));
            var colors = Object.FindObjectOfType<SpriteRef>();
            colors.m_friendlyFOVColor = new Color(0.3f, 0.8f, 1f, 1f);
            colors.m_enabledUITextColor = Color.white;
            colors.m_disabledUITextColor = Color.gray;
            colors.m_completedUITextColor = new Color(1f, 0.8f, 0.3f, 1f);
            colors.m_lowAmmoColor = Color.yellow;
            colors.m_outOfAmmoColor = Color.red;
        }

        /// <summary>The victory screen with its reveals and the participant card it copies per agent.</summary>
        static void BuildVictory(Transform canvas)
        {
            var screen = Panel<VictoryScreen>("VictoryScreen", canvas);
            Wire(screen, "m_reveal", screen.GetComponent<ScreenReveal>());
            Host.Build.Set(screen, "m_bountyReveal", Reveal("BountyReveal", screen.transform));
            Transform participants = Host.Build.Object("Participants", screen.transform, typeof(RectTransform)).transform;
            var card = Panel<VictoryParticipant>("Participant", participants);
            Host.Build.Set(card, "m_rankIncrease", Reveal("RankIncrease", card.transform));
            Host.Build.Set(screen, "m_participantTemplate", card);
            Host.Build.Set(screen, "m_startVisible", screen.transform.Cast<Transform>().Select(child => child.gameObject).ToList());
        }

        /// <summary>The campaign's end screen: four member slots and the lineup figure it copies.</summary>
        static void BuildEnd(Transform canvas, Transform templates)
        {
            var screen = Panel<EndScreen>("EndScreen", canvas);
            Wire(screen, "m_reveal", screen.GetComponent<ScreenReveal>());
            Host.Build.Set(screen, "m_theReveal", Reveal("TheReveal", screen.transform));
            Host.Build.Set(screen, "m_gangNameReveal", Reveal("GangNameReveal", screen.transform));
            Host.Build.Set(screen, "m_memberSlots", Enumerable.Range(0, Game.MaxPlayerControllers)
                .Select(i => Host.Build.Add<RectTransform>("Slot" + i, screen.transform)).ToList());
            var outlaw = Host.Build.Object("OutlawTemplate", templates, typeof(RectTransform), typeof(Button), typeof(ScreenReveal), typeof(LineupAnimator)).GetComponent<LineupAnimator>();
            Wire(outlaw, "m_button", outlaw.GetComponent<Button>());
            Host.Build.Set(screen, "m_outlawTemplate", outlaw);
        }

        /// <summary>An overlay that reveals itself (RectTransform, CanvasGroup and ScreenReveal) carrying T.</summary>
        static T Panel<T>(string name, Transform parent) where T : Component
        {
            return Host.Build.Object(name, parent, typeof(RectTransform), typeof(ScreenReveal), typeof(T)).GetComponent<T>();
        }

        static ScreenReveal Reveal(string name, Transform parent)
        {
            return Host.Build.Object(name, parent, typeof(RectTransform), typeof(ScreenReveal)).GetComponent<ScreenReveal>();
        }

        static GameObject NewButton(string name, Transform parent, UnityAction action)
        {
            var button = Host.Build.Add<Button>(name, parent);
            button.onClick.AddListener(action);
            return button.gameObject;
        }

        /// <summary>Points field at value and removes the blank the serializer had made for it.</summary>
        internal static void Wire(Component owner, string field, object value)
        {
            object old = Host.Build.Get<object>(owner, field);
            Host.Build.Set(owner, field, value);
            GameObject blank = old is Component ? ((Component)old).gameObject : old as GameObject;
            if (blank != null && blank.name == field && blank.transform.parent == owner.transform) {
                Object.DestroyImmediate(blank);
            }
        }
    }
}

// The splash scene (build index 0), built as its scene file would hold it: the policy panel of a first run,
// then the studio logo while the next scene, the menu, loads.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class SplashScene
    {
        public static void Build()
        {
            Camera cam = Builder.Add<Camera>("Main Camera", null);
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            // The splash picture: the camera keeps the reference width in view and the picture fills its height.
            SpriteSizeToScreen back = Builder.Sprite("Background", null, 4.5f, 8, -10).gameObject.AddComponent<SpriteSizeToScreen>();
            back.cam = cam;
            back.sp = back.GetComponent<SpriteRenderer>();
            // The frame-rate counter, from here on through every scene.
            Builder.Go("FPS").AddComponent<DebugFPS>();

            Canvas canvas = Builder.Canvas("Canvas");
            EvterenLogoScript logo = canvas.gameObject.AddComponent<EvterenLogoScript>();
            logo.bubbleSound = AudioClip.Blank("logoBubble", 0.5f);
            logo.preLoadDelayMinutes = 3;

            RectTransform policy = Builder.Ui("PolicyPanel", canvas.transform);
            Builder.Localized(Builder.Text("PolicyText", policy), "Policy");
            MenuScene.Button("Accept", policy, "Accept").OnClick(logo, "SkipPolicy");
            Button privacy = MenuScene.Button("Privacy", policy, "Privacy");
            ButtonOpenURL url = privacy.gameObject.AddComponent<ButtonOpenURL>();
            url.url = "https://valdavex.example/privacy";
            privacy.OnClick(url, "OpenURL");
            logo.policyPanel = policy.gameObject;

            // The logo: its frames change while the appear clip plays; the clip's end pops the bubble
            // (an animation event, relayed to the script by AnimationEvents).
            RectTransform panel = Builder.Ui("LogoPanel", canvas.transform);
            logo.valdavexPanel = panel.gameObject;
            Builder.Text("Studio", panel, "Valdavex");
            logo.image = Builder.Image("Logo", panel);
            Builder.Ui("Bubble", logo.image.transform).anchoredPosition = new Vector2(0, 60);
            logo.explosion = Builder.Image("Explosion", panel);
            logo.sprites = new Sprite[4];
            for (int i = 0; i < logo.sprites.Length; i++) logo.sprites[i] = Sprite.Blank("logo" + i);
            logo.anim = Builder.Animator(panel.gameObject, "Logo", Builder.Clip("Appear", 2, false, (2f, "Execute")), Builder.Clip("Explosion", 0.5f));
            logo.anim.runtimeAnimatorController.defaultClip = "Appear";
            panel.gameObject.AddComponent<AnimationEvents>().executedEvents.AddPersistentListener(logo, "Explosion");
        }
    }
}

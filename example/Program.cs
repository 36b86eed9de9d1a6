// The host's part, for a try of the video object: loads it as the Evvavo platform would, spawns it on a server and one client
// with the Netcode stand-in, runs frames, delivers pointer events and prints what each video shows.
using System;
using System.Linq;
using System.Reflection;
using Evvavo.PlatformAdapter.ControllerInteraction;
using Evvavo.Public;
using Evvavo.Types.EvvavoVideo_d5793fbcf1404f45bdcd1c7b228be325;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Evvavo.Video.Example
{
    // The video object as its prefab loads it: the video with its network wrapper, a 200 x 20 timeline at the origin,
    // a switchable play/pause button and a stop button below it.
    public class VideoObject
    {
        public readonly EvvavoVideoBase Video;
        public readonly NetworkEvvavoVideoBase Network;
        public readonly EvvavoVideoTimeline Timeline;
        public readonly EvvavoVideoUIButton PlayPause, Stop;
        public readonly GameObject[] Objects;

        /// <summary>
        /// Builds one copy of the video object. clipLength becomes the clip's length in seconds,
        /// and Main gives both sides 90 s.
        /// </summary>
        public VideoObject(double clipLength)
        {
            var video = new GameObject("Video");
            // The player and its clip are added before EvvavoVideoBase, so its Awake finds this
            // VideoPlayer with the clip already set.
            video.AddComponent<VideoPlayer>().clip = new VideoClip { length = clipLength };
            Video = video.AddComponent<EvvavoVideoBase>();
            Network = video.AddComponent<NetworkEvvavoVideoBase>();

            // Both the rect and the box collider are 200 x 20 and centred at the origin, so a
            // pointer ray hits it for x from -100 to 100 and y from -10 to 10.
            var timeline = new GameObject("Timeline", typeof(RectTransform), typeof(Slider), typeof(TextMeshProUGUI), typeof(BoxCollider));
            ((RectTransform)timeline.transform).sizeDelta = new Vector2(200, 20);
            timeline.GetComponent<BoxCollider>().size = new Vector3(200, 20, 1);
            Timeline = timeline.AddComponent<EvvavoVideoTimeline>();
            Set(Timeline, "_slider", timeline.GetComponent<Slider>());
            Set(Timeline, "_timeLabel", timeline.GetComponent<TextMeshProUGUI>());
            Timeline.EvvavoVideoBase = Video;

            PlayPause = Button("PlayPause", -20, true);
            Stop = Button("Stop", 20, false);
            // Listeners run in the order added. A stop click therefore calls PlayPause.SwitchIfOn
            // before Video.StopAction.
            PlayPause.ClickedOn.AddListener(Video.PlayAction);
            PlayPause.ClickedOff.AddListener(Video.PauseAction);
            Stop.Clicked.AddListener(PlayPause.SwitchIfOn);
            Stop.Clicked.AddListener(Video.StopAction);
            // Frames sends its messages in this order each frame: video, timeline, then the two
            // buttons.
            Objects = new[] { video, timeline, PlayPause.gameObject, Stop.gameObject };
        }

        /// <summary>
        /// The timeline's _timeLabel was set to this same component, so this reads the text the
        /// timeline wrote.
        /// </summary>
        public string Label => Timeline.GetComponent<TextMeshProUGUI>().text;

        // Sets a serialized field, as the prefab does.
        public static void Set(object component, string field, object value) =>
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);

        /// <summary>
        /// Each frame updates the objects of all the given videos together, in the order the videos
        /// are passed. Main passes server before client.
        /// </summary>
        public static void Frames(int count, params VideoObject[] videos)
        {
            for (var i = 0; i < count; i++)
            {
                PlayerLoop.Frame(videos.SelectMany(video => video.Objects).ToArray());
            }
        }

        /// <summary>
        /// The button's GameObject sits at (x, -30), 30 units below the timeline's centre. Only the
        /// play/pause button is switchable.
        /// </summary>
        private static EvvavoVideoUIButton Button(string name, float x, bool switchable)
        {
            var icon = new GameObject(name + "Icon", typeof(RectTransform), typeof(Image));
            ((RectTransform)icon.transform).sizeDelta = new Vector2(16, 16);
            var frame = new GameObject(name, typeof(Image));
            frame.transform.position = new Vector3(x, -30);
            var button = frame.AddComponent<EvvavoVideoUIButton>();
            Set(button, "_iconImage", icon.GetComponent<Image>());
            Set(button, "_adjustColliderSize", true);
            Set(button, "_defaultColor", new Color(1, 1, 1));
            Set(button, "_hoveredColor", new Color(0.5f, 0.8f, 1));
            Set(button, "_isSwitchable", switchable);
            Set(button, "_spriteA", new Sprite { name = "Pause" });
            Set(button, "_spriteB", new Sprite { name = "Play" });
            return button;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            ProjectData.PlatformMode = PlatformMode.Desktop;
            var camera = new GameObject("Camera", typeof(Camera));
            // With no rotation, the camera at z = -10 looks along +z toward the objects at z = 0.
            camera.transform.position = new Vector3(0, 0, -10);
            CameraManager.CurrentCamera = camera.GetComponent<Camera>();

            var server = new VideoObject(90);
            var client = new VideoObject(90);
            // Both network wrappers are spawned before the first step.
            NetworkManager.Spawn(server.Network, client.Network);
            Step("loaded", 1, server.Video.LoadVideo);
            // At 0.02 s per frame, 101 frames advance a clip playing at speed 1 by 101 x 0.02 =
            // 2.02 s.
            Step("play clicked, 101 frames", 101, server.PlayPause.OnPointerClick);
            // x = 50 lies 150 of the timeline's 200 units from its left edge at -100, and 150 /
            // 200 = 3/4.
            Input.mousePosition = new Vector3(50, 0);
            Step("timeline clicked at 3/4", 1, () => server.Timeline.OnPointerClick(new PointerInteractionContext()));
            // Only the server's speed is set here. The printout shows whether the client's speed
            // follows. At speed 2, the 50 frames add 50 x 0.02 x 2 = 2 s.
            Step("server's speed set to 2, 50 frames", 50, () => server.Video.SpeedSetter = 2);
            Step("stop clicked", 1, server.Stop.OnPointerClick);
            NetworkManager.Despawn(server.Network);

            // Runs the action first, then the frames for both sides, then prints, so each printout
            // shows the state after the action and its frames.
            void Step(string step, int frames, Action action)
            {
                action();
                VideoObject.Frames(frames, server, client);
                Console.WriteLine(step + ":");
                foreach (var (side, video) in new[] { ("server", server), ("client", client) })
                {
                    // Time is printed with two decimals, for example 2.02.
                    Console.WriteLine($"  {side} time {video.Video.CurrentTime:0.00} s, speed {video.Video.Speed}, timeline {video.Label}");
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Evvavo.PlatformAdapter.ControllerInteraction;
using Evvavo.Public;
using Evvavo.Raycasters;
using Evvavo.Video.Example;
using Evvavo.Video.Tweeening;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's and the platform's state is static, as in one Unity player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evvavo.Video.Tests
{
    public class VideoObjectTests
    {
        [Fact]
        public void TweensFollowTheirEaseOverTheFramesAndEndAtTarget()
        {
            var obj = new GameObject("Tweened");
            var to = new Quaternion(0, 0.7071068f, 0, 0.7071068f);
            var done = 0;
            // All three tweens last 0.1 s on one object, so one frame covers a fifth of each.
            obj.TweenPosition(Vector3.zero, new Vector3(10, 0, 0), 0.1f, Ease.Linear, () => done++);
            obj.TweenScale(Vector3.one, new Vector3(3, 3, 3), 0.1f, Ease.EaseInQuad, () => done++);
            obj.TweenRotate(Quaternion.identity, to, 0.1f, Ease.EaseOutQuad, () => done++);
            PlayerLoop.Frame(obj);
            // Linear position after one 0.02 s frame: 10 × 0.02 / 0.1 = 2.
            Assert.Equal(2, obj.transform.localPosition.x, 3);
            // EaseInQuad at a fifth of the time: 1 + 2 × 0.2² = 1.08.
            Assert.Equal(1.08f, obj.transform.localScale.x, 3);
            // No tween has finished yet, so no completion callback has run.
            Assert.Equal(0, done);

            // Ten more frames bring the total to 0.22 s, past the 0.1 s end, so each tween must
            // sit exactly on its target and have called its callback once.
            for (var i = 0; i < 10; i++)
            {
                PlayerLoop.Frame(obj);
            }

            Assert.Equal(new Vector3(10, 0, 0), obj.transform.localPosition);
            Assert.Equal(new Vector3(3, 3, 3), obj.transform.localScale);
            Assert.Equal(to, obj.transform.localRotation);
            Assert.Equal(3, done);
        }

        [Fact]
        public void EveryEaseGoesFromStartToEndAlongItsCurve()
        {
            // Each ease takes start, end and a share of time from 0 to 1; every one must return
            // the start at 0 and the end at 1.
            foreach (Ease ease in Enum.GetValues(typeof(Ease)))
            {
                var function = EasingFunction.GetEasingFunction(ease);
                Assert.Equal(2, function(2, 6, 0), 4);
                Assert.Equal(6, function(2, 6, 1), 4);
            }

            // Quadratic in at half time gives 0.5² = 0.25, and quadratic out gives 1 − 0.5² =
            // 0.75.
            Assert.Equal(0.25f, EasingFunction.GetEasingFunction(Ease.EaseInQuad)(0, 1, 0.5f), 4);
            Assert.Equal(0.75f, EasingFunction.GetEasingFunction(Ease.EaseOutQuad)(0, 1, 0.5f), 4);
            // Cubic in-out is 4t³ in the first half, 4 × 0.25³ = 0.0625, and mirrored in the
            // second, 1 − 4 × 0.25³ = 0.9375.
            Assert.Equal(0.0625f, EasingFunction.GetEasingFunction(Ease.EaseInOutCubic)(0, 1, 0.25f), 4);
            Assert.Equal(0.9375f, EasingFunction.GetEasingFunction(Ease.EaseInOutCubic)(0, 1, 0.75f), 4);
            // A back ease first moves below the start, so an early value is negative for a 0-to-1
            // range.
            Assert.True(EasingFunction.GetEasingFunction(Ease.EaseInBack)(0, 1, 0.2f) < 0);
        }

        [Fact]
        public void ButtonPaintsHoverAndAnimatesItsClick()
        {
            var video = new VideoObject(90);
            var clicks = 0;
            video.Stop.Clicked.AddListener(() => clicks++);
            // Pointer in and out swap the button image between the hover tint and white.
            video.Stop.OnPointerIn();
            Assert.Equal(new Color(0.5f, 0.8f, 1), video.Stop.GetComponent<Image>().color);
            video.Stop.OnPointerOut();
            Assert.Equal(new Color(1, 1, 1), video.Stop.GetComponent<Image>().color);

            // Expects one Clicked after 10 frames with the button grown above 1.05, and its scale
            // back at one after 40 frames in all.
            video.Stop.OnPointerClick();
            VideoObject.Frames(10, video);
            Assert.Equal(1, clicks);
            Assert.True(video.Stop.transform.localScale.x > 1.05f);
            VideoObject.Frames(30, video);
            Assert.Equal(Vector3.one, video.Stop.transform.localScale);
            // The collider keeps its size through the click animation.
            Assert.Equal(new Vector3(16, 16, 10), video.Stop.GetComponent<BoxCollider>().size);
        }

        [Fact]
        public void SwitchableButtonFlipsItsStateIconAndEvents()
        {
            var video = new VideoObject(90);
            var button = video.PlayPause;
            // Reads the private icon image by reflection, so renaming that field breaks this test.
            var icon = (Image)typeof(EvvavoVideoUIButton).GetField("_iconImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button);
            var clicks = 0;
            button.Clicked.AddListener(() => clicks++);
            video.Video.LoadVideo();
            // A click followed by SwitchIfOff must leave the button on with one Clicked and the
            // video playing: 50 frames of 0.02 s reach 1 s.
            button.OnPointerClick();
            button.SwitchIfOff();
            VideoObject.Frames(50, video);
            Assert.True(button.IsOn);
            Assert.Equal("Pause", icon.sprite.name);
            Assert.Equal(1, video.Video.CurrentTime, 3);

            // Switching off pauses the video, so five more frames leave the time at 1 s and the
            // icon at Play.
            button.SwitchIfOn();
            VideoObject.Frames(5, video);
            Assert.False(button.IsOn);
            Assert.Equal("Play", icon.sprite.name);
            Assert.Equal(1, video.Video.CurrentTime, 3);

            // With the desktop editor flag set, a click neither switches the button nor raises
            // Clicked.
            ProjectData.IsDesktopEditor = true;
            button.OnPointerClick();
            // The flag is cleared before the asserts so that a failing assert cannot leave it set
            // for later tests.
            ProjectData.IsDesktopEditor = false;
            Assert.False(button.IsOn);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void TimelineShowsThePlayedShareAndSeeksToTheClickedShare()
        {
            var video = new VideoObject(90);
            var clicks = 0;
            video.Timeline.Clicked.AddListener(() => clicks++);
            video.Video.LoadVideo();
            // 45 s of a 90 s video is half, shown as 0.5 on the slider and as minutes:seconds over
            // the length.
            video.Video.Seek(45);
            VideoObject.Frames(1, video);
            Assert.Equal(0.5f, video.Timeline.GetComponent<Slider>().value);
            Assert.Equal("00:45/01:30", video.Label);

            ProjectData.PlatformMode = PlatformMode.Desktop;
            CameraManager.CurrentCamera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
            CameraManager.CurrentCamera.transform.position = new Vector3(0, 0, -10);
            // The mouse, seen through a camera at z = −10, must land three quarters along the
            // timeline: 0.75 × 90 = 67.5 s.
            Input.mousePosition = new Vector3(50, 0);
            video.Timeline.OnPointerClick(new PointerInteractionContext());
            Assert.Equal(67.5, video.Video.CurrentTime, 3);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void TimelineShowsHoursAndSeeksAlongTheHandsInVr()
        {
            var video = new VideoObject(7200);
            video.Video.LoadVideo();
            // 3725 s is 1 h 2 min 5 s; with a two-hour length the label includes hours.
            video.Video.Seek(3725);
            VideoObject.Frames(1, video);
            Assert.Equal("01:02:05/02:00:00", video.Label);

            ProjectData.PlatformMode = PlatformMode.Vr;
            var left = new GameObject("LeftHand");
            left.transform.position = new Vector3(-50, 0, -5);
            // The left hand at x = −50 must land a quarter along: 0.25 × 7200 = 1800 s.
            video.Timeline.OnPointerClick(new PointerInteractionContext { Hand = ControllerHand.Left, InteractHand = left });
            Assert.Equal(1800, video.Video.CurrentTime, 3);

            // Only the right hand carries the stub raycaster, which casts 100 units along the
            // hand's forward from z = −5; its point at x = 50 must give 0.75 × 7200 = 5400 s.
            var right = new GameObject("RightHand", typeof(HandPointerRaycaster));
            right.transform.position = new Vector3(50, 0, -5);
            video.Timeline.OnPointerClick(new PointerInteractionContext { Hand = ControllerHand.Right, InteractHand = right });
            Assert.Equal(5400, video.Video.CurrentTime, 3);

            var errors = new StringWriter();
            var standardError = Console.Error;
            // Errors go to a captured writer so the null-context message can be checked.
            Console.SetError(errors);
            // Neither a null context nor a hand at x = −150 may move the time from 5400 s; the
            // null one must log its message.
            video.Timeline.OnPointerClick(null);
            left.transform.position = new Vector3(-150, 0, -5);
            video.Timeline.OnPointerClick(new PointerInteractionContext { Hand = ControllerHand.Left, InteractHand = left });
            // Console.Error is restored before the asserts so a failure cannot leave it
            // redirected.
            Console.SetError(standardError);
            Assert.Contains("Interaction context is null", errors.ToString());
            Assert.Equal(5400, video.Video.CurrentTime, 3);
        }

        [Fact]
        public void VideoPlaysPausesStopsAndSeeksRaisingItsEvents()
        {
            var video = new VideoObject(90).Video;
            var calls = new List<string>();
            video.LoadCalled += () => calls.Add("load");
            video.PlayCalled += () => calls.Add("play");
            video.PauseCalled += () => calls.Add("pause");
            video.SeekCalled += time => calls.Add($"seek {time}");
            video.StopCalled += () => calls.Add("stop");
            video.UnloadCalled += () => calls.Add("unload");

            video.LoadVideo();
            Assert.True(video.MediaOpened);
            Assert.Equal(90, video.Length);
            video.SpeedSetter = 2;
            video.PlayAction();
            PlayerLoop.Frame(video.gameObject);
            // At speed 2 one frame plays 2 × 0.02 = 0.04 s; paused, the next frame adds nothing.
            Assert.Equal(0.04, video.CurrentTime, 3);
            video.PauseAction();
            PlayerLoop.Frame(video.gameObject);
            Assert.Equal(0.04, video.CurrentTime, 3);
            video.Seek(30);
            Assert.Equal(30, video.CurrentTime);
            video.StopAction();
            Assert.Equal(0, video.CurrentTime);
            video.UnloadVideo();
            Assert.False(video.MediaOpened);
            // Each action raises its own event once, in call order, with the seek carrying its
            // time.
            Assert.Equal(new[] { "load", "play", "pause", "seek 30", "stop", "unload" }, calls);
        }

        [Fact]
        public void LoopedVideoStartsAgainAndNotLoopedStopsAtTheEnd()
        {
            var video = new VideoObject(1);
            video.Video.SetLoopBehaviour = EvvavoVideoBase.LoopBehaviourOptions.Looped;
            video.Video.PlayAction();
            // A 1 s looped video after 60 frames, 1.2 s, has wrapped to 0.2 s.
            VideoObject.Frames(60, video);
            Assert.Equal(0.2, video.Video.CurrentTime, 3);

            video.Video.SetLoopBehaviour = EvvavoVideoBase.LoopBehaviourOptions.NotLooped;
            // Not looped, 45 frames from 0.2 s pass the 1 s end, where the video must stop and go
            // back to 0.
            VideoObject.Frames(45, video);
            Assert.Equal(0, video.Video.CurrentTime);
        }

        [Fact]
        public void ClientFollowsTheServersActionsAndSettings()
        {
            var server = new VideoObject(90);
            var client = new VideoObject(90);
            server.Video.VolumeSetter = 0.25f;
            // The volume set before Spawn must already be on the client when Spawn returns.
            NetworkManager.Spawn(server.Network, client.Network);
            Assert.Equal(0.25f, client.Video.Volume);
            server.Video.LoadVideo();
            server.Video.PlayAction();
            // Both fixtures run their frames; the client must have loaded and played along to 1 s.
            VideoObject.Frames(50, server, client);
            Assert.True(client.Video.MediaOpened);
            Assert.Equal(1, client.Video.CurrentTime, 3);

            server.Video.Seek(40);
            server.Video.PauseAction();
            server.Video.VolumeSetter = 0.5f;
            server.Video.SpeedSetter = 1.5f;
            server.Video.ScaleSetter = 2;
            server.Video.IsMuted = true;
            server.Video.SetLoopBehaviour = EvvavoVideoBase.LoopBehaviourOptions.Looped;
            // Seek, pause and every setting must reach the client; 5 frames of a paused video keep
            // it at 40 s.
            VideoObject.Frames(5, server, client);
            Assert.Equal(40, client.Video.CurrentTime);
            Assert.Equal(0.5f, client.Video.Volume);
            Assert.Equal(1.5f, client.Video.Speed);
            Assert.Equal(new Vector3(2, 2, 2), client.Video.transform.localScale);
            Assert.True(client.Video.IsMuted);
            Assert.Equal(EvvavoVideoBase.LoopBehaviourOptions.Looped, client.Video.SetLoopBehaviour);

            server.Video.StopAction();
            server.Video.UnloadVideo();
            // Stop and unload must reach the client without any frame in between.
            Assert.Equal(0, client.Video.CurrentTime);
            Assert.False(client.Video.MediaOpened);
        }

        [Fact]
        public void DespawnedServerNoLongerReachesTheClient()
        {
            var server = new VideoObject(90);
            var client = new VideoObject(90);
            NetworkManager.Spawn(server.Network, client.Network);
            // After Despawn neither the load and play nor the volume change may reach the client,
            // whose volume stays at 1.
            NetworkManager.Despawn(server.Network);
            server.Video.LoadVideo();
            server.Video.PlayAction();
            server.Video.VolumeSetter = 0.5f;
            VideoObject.Frames(5, server, client);
            Assert.False(client.Video.MediaOpened);
            Assert.Equal(1, client.Video.Volume);
        }
    }
}

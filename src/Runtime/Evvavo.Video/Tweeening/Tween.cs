using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Evvavo.Video.Tweeening
{
    public static class Tween
    {
        /// <summary>
        /// Плавное изменение размера объекта от одного вектора к другому
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="from">Исходный размер</param>
        /// <param name="to">Конечный размер</param>
        /// <param name="time">Время анимации</param>
        /// <param name="easing">Сглаживание</param>
        /// <param name="callback">Callback, когда увеличение закончится</param>
        public static async void TweenScale(this GameObject obj, Vector3 from, Vector3 to, float time, Ease easing = Ease.Linear, Action callback = null)
        {
            // With time zero or negative the loop never runs, so the object snaps to the end value
            // and the callback fires at once, with no division by zero.
            var curTime = 0.0f;
            var localTransform = obj.transform;
            var easingFunction = EasingFunction.GetEasingFunction(easing);

            // Unity's bool check on the transform turns false once the object is destroyed, ending
            // the tween early; leaving play mode ends it too.
            while (curTime < time && localTransform && Application.isPlaying)
            {
                var t = easingFunction(0, 1, curTime / time);

                localTransform.localScale = Vector3.Lerp(from, to, t);
                curTime += Time.deltaTime;
                // Under Unity's synchronization context this resumes on the main thread about one
                // frame later, so one step is taken per frame.
                await Task.Yield();
            }

            // The last sample always has curTime below time: with time 0.5 and 0.2-second frames,
            // t is sampled at 0, 0.4 and 0.8, so this sets the exact end value. The callback runs
            // only when the tween was not cut short.
            if (localTransform && Application.isPlaying)
            {
                localTransform.localScale = to;
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Плавное изменение позиции объекта от одного вектора к другому
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="from">Исходная позиция</param>
        /// <param name="to">Конечная позиция</param>
        /// <param name="time">Время анимации</param>
        /// <param name="easing">Сглаживание</param>
        /// <param name="callback">Callback, когда перемещение закончится</param>
        public static async void TweenPosition(this GameObject obj, Vector3 from, Vector3 to, float time, Ease easing = Ease.Linear, Action callback = null)
        {
            var curTime = 0.0f;
            var localTransform = obj.transform;
            var easingFunction = EasingFunction.GetEasingFunction(easing);

            while (curTime < time && localTransform && Application.isPlaying)
            {
                var t = easingFunction(0, 1, curTime / time);
                
                localTransform.localPosition = Vector3.Lerp(from, to, t);
                curTime += Time.deltaTime;
                await Task.Yield();
            }

            if (localTransform && Application.isPlaying)
            {
                localTransform.localPosition = to;
                callback?.Invoke();
            }
        }
        
        /// <summary>
        /// Плавное изменение ротации объекта от одного кватерниона к другому
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="from">Исходная ротация</param>
        /// <param name="to">Конечная ротация</param>
        /// <param name="time">Время анимации</param>
        /// <param name="easing">Сглаживание</param>
        /// <param name="callback">Callback, когда вращение закончится</param>
        public static async void TweenRotate(this GameObject obj, Quaternion from, Quaternion to, float time, Ease easing = Ease.Linear, Action callback = null)
        {
            var curTime = 0.0f;
            var localTransform = obj.transform;
            var easingFunction = EasingFunction.GetEasingFunction(easing);

            while (curTime < time && localTransform && Application.isPlaying)
            {
                var t = easingFunction(0, 1, curTime / time);

                localTransform.localRotation = Quaternion.Lerp(from, to, t);
                curTime += Time.deltaTime;
                await Task.Yield();
            }

            if (localTransform && Application.isPlaying)
            {
                localTransform.localRotation = to;
                callback?.Invoke();
            }
        }
    }
}

/*
 * Keeps one persistent GameObject that hosts a type-keyed registry of CSingleton components. Get,
 * Add and Remove start the system through Init when it is not alive. Init finds an existing
 * Service or creates one, registers the scene and localization services, and caps the frame rate
 * at 30. The component also saves the log every 60 seconds of game time and on pause and quit, and
 * reschedules local notifications at those two moments. After quit the registry is cleared, and
 * MakeAlive refuses to run unless s_debug is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using ObriTro;

namespace ObriTro
{
    public class Service : MonoBehaviour
    {
        protected static Service s_instance = null;
        static private GameObject s_gameObject = null;
        static private bool s_appQuitting = false;
        public static bool s_debug = false;
        static private Dictionary<Type, object> s_serviceMap = new Dictionary<Type, object>();

        static void MakeAlive()
        {
            // Once the quit-time destroyed instance compares equal to null, any Get or Add reaches
            // here and throws instead of creating a new object.
            if (s_appQuitting && !s_debug)
            {
                UnityEngine.Debug.LogError("Service.MakeAlive cannot be called durring application termination since it will cause Service game-object to leak into the current scene.");
                throw new InvalidOperationException();
            }

            if (s_instance == null)
            {
                // Reuses a Service already in the scene, so only one exists.
                s_instance = FindObjectOfType(typeof(Service)) as Service;
                if (s_instance == null)
                {
                    s_gameObject = new GameObject("Service");
                    s_instance = s_gameObject.AddComponent<Service>();
                }
                else
                {
                    s_gameObject = s_instance.gameObject;
                }
            }
        }

        void Awake()
        {            
            m_notification = new AndroidNotification();
            DontDestroyOnLoad(this);
            gameObject.AddComponent<AudioListener>();
            m_tLastLogSave = Time.time;
        }

        void OnApplicationPause(bool paused)
        {            
            if (paused)
            {
                if(m_notification != null)
                    m_notification.ReschedAllLocalNotifications();

                D.SaveLog();
            }
        }

        void OnApplicationQuit()
        {            
            if (m_notification != null)
                m_notification.ReschedAllLocalNotifications();

            D.SaveLog();

            s_serviceMap.Clear();
            Destroy(s_gameObject);

            s_appQuitting = true;
        }

        void Update()
        {
            if(Time.time > m_tLastLogSave + 60.0f)
            {
                D.SaveLog();
                m_tLastLogSave = Time.time;
            }
        }

        /// <summary>
        /// Initialize the service system, registering it to disallow destruction on scene load.
        /// </summary>        
        public static void Init()
        {
            if (null != s_instance) 
                return;

            // MakeAlive must come first. It sets s_instance, so the Add calls below see isAlive as
            // true and do not enter Init again, and it provides s_gameObject for AddComponent.
            MakeAlive();

            // Init anything that we don't want reinitialized multiple times
            Add<SceneService>();
            Add<LocalizationService>();            
            
            Application.targetFrameRate = 30;            
        }

        public static bool isAlive
        {
            get { return s_instance != null; }
        }

        public static T Get<T>() where T : CSingleton
        {
            // Registers the service on first use, so the lookup below always finds an entry.
            Add<T>();
            return (T)s_serviceMap[typeof(T)];
        }

        public static void Remove<T>() where T : CSingleton
        {
            if(!isAlive)
                Init();

            if (s_serviceMap.ContainsKey(typeof(T)))
            {
                object service = s_serviceMap[typeof(T)];
                // Destroys the component as well as dropping the entry, so a later Get creates a
                // fresh one.
                Destroy(service as T);
                s_serviceMap.Remove(typeof(T));
            }
        }

        public static void Add<T>() where T : CSingleton
        {
            if (!isAlive)
                Init();

            if (!s_serviceMap.ContainsKey(typeof(T)))
            {
                // Every service is a component on the one Service GameObject; a second Add for the
                // same type does nothing.
                object service = s_gameObject.AddComponent<T>();
                s_serviceMap.Add(typeof(T), service);
            }
        }

        private float m_tLastLogSave;

        NotificationHandler m_notification;
    }
}

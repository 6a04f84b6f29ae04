/*
 * Holds the single MainWindow in a static field. Initialize throws if called a second time, and
 * reading Instance before Initialize throws, so the window must be registered before any use.
 */
using CefSharp;
using System;

namespace ZalroZa
{
    internal class MainWindowInstance
    {
        private static MainWindow _Instance = null;
        public static void Initialize(MainWindow mainWindow)
        {
            if (_Instance != null)
            {
                throw new Exception("Main window instance already been initialized.");
            }

            _Instance = mainWindow;
        }


        public static MainWindow Instance
        {
            get
            {
                if (_Instance == null)
                {
                    throw new Exception("Main window instance is not initialized.");
                }

                return _Instance;
            }
        }
    }
}

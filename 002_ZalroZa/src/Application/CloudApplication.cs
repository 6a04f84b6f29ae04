/*
 * Holds one shared CloudApplication, reached through Instance. The private constructor keeps other
 * code from creating one, and the first read of Instance creates the object that every later read
 * returns.
 */
using System.Windows;
using System.Windows.Media;
using ZalroZa.Resources;
using ZalroZa.Settings;
using System;
using Serilog;
using static System.Net.WebRequestMethods;
using System.Net.NetworkInformation;
using System.Text.Json;
using Newtonsoft.Json;
using Window = System.Windows.Window;
using Point = System.Drawing.Point;
using Environment = System.Environment;
using System.Collections.Concurrent;
using System.Net.Http;

namespace ZalroZa.Application
{
    public class CloudApplication
    {
        private CloudApplication() { }

        private static CloudApplication _Instance;

        public static CloudApplication Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CloudApplication();
                }

                return _Instance;
            }
        }
    }
}

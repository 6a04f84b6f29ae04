/*
 * Starts a separate browser executable, keeps the URL and optional JavaScript event it should
 * show, and talks to that executable only through JSON messages sent by
 * Service.Instance.SendMessage. Open first closes any tracked process, stores the pending URL and
 * event, then starts the executable and subscribes to its exit. NavigateBrowser must follow Open:
 * it sends the pending values as one EVT_NAVIGATE_BROWSER message and clears them. Close, Dispose
 * and the finalizer all go through CloseProcess, which asks a running process to shut down and
 * clears every field.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalroZa.CloudService
{
	using ZalroZa.Exceptions;
	using ZalroZa.Settings;
	using Serilog;
	using ZalroZa.Utils;


	class Browser : IDisposable
	{
		private static Browser _Instance;
		/// <summary>
		/// Created on first read; every later read returns that same object.
		/// </summary>
		public static Browser Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new Browser();
				}
				return _Instance;
			}
		}

		/// <summary>
		/// The one process being tracked; set to null when it exits or is closed.
		/// </summary>
		private System.Diagnostics.Process _Process;

		/// <summary>
		/// Pending URL and event, read and cleared by NavigateBrowser, also cleared by
		/// CloseProcess.
		/// </summary>
		private string _CurrentURLToOpen;
		private JavaScriptEvent _CurrentJavaScriptEvent;
		private Browser() { }

		/// <summary>
		/// Builds {"event": name, "data": data}, with an empty object for null data, so
		/// CreateEventData("EVT_SHUTDOWN") gives {"event":"EVT_SHUTDOWN","data":{}}.
		/// </summary>
		private JObject CreateEventData(string eventName, JObject data = null)
		{
			if (data == null) data = new JObject();

			return new JObject
			{
				["event"] = eventName,
				["data"] = data
			};
		}

		public void Open(URL URL, JavaScriptEvent javaScriptEvent = null)
		{
			Open(URL.ToString(), javaScriptEvent);
		}

		public void Open(string URL, JavaScriptEvent javaScriptEvent = null)
		{
			// Must run before the fields are set, because CloseProcess clears the pending URL and
			// event.
			CloseProcess("Open requested");

			_CurrentURLToOpen = URL;
			_CurrentJavaScriptEvent = javaScriptEvent;

			Log.Information(
				"Browser.Open requested. Url: {Url}. HasJavaScriptEvent: {HasJavaScriptEvent}. JavaScriptEvent: {JavaScriptEvent}",
				URL,
				javaScriptEvent != null,
				javaScriptEvent?.EventName);

			// Space-separated GUID, this process's id and region; only the GUID is escaped.
			string arguments = Utils.Process.EscapeArgument(Service.Instance.GUID) + " " +
				System.Diagnostics.Process.GetCurrentProcess().Id.ToString() + " " +
				RuntimeSettings.RegionConfig.Region.ToString();

			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(
				System.IO.Path.Combine(RuntimeSettings.GetExecutingDirectory(), "CoreWCFBrowser.exe"),
				arguments);
			startInfo.WorkingDirectory = RuntimeSettings.GetExecutingDirectory();

			// Process.Start returns null when no new process is started, which is treated as a
			// failure here.
			_Process = System.Diagnostics.Process.Start(startInfo);
			if (_Process == null)
			{
				throw new InvalidOperationException("Failed to start browser process.");
			}

			// Exited is raised only when EnableRaisingEvents is true.
			_Process.EnableRaisingEvents = true;
			_Process.Exited += _Process_Exited;

			Log.Information(
				"Browser process started. BrowserPid: {BrowserPid}. FileName: {FileName}. Arguments: {Arguments}. WorkingDirectory: {WorkingDirectory}",
				_Process.Id,
				startInfo.FileName,
				startInfo.Arguments,
				startInfo.WorkingDirectory);
		}

		public void NavigateBrowser()
		{
			// Throws when Open has not run since the last navigate or close.
			if (_CurrentURLToOpen == null)
			{
				throw new Exception("URL is wrong.");
			}

			JObject jsEventData = new JObject();
			jsEventData["URL"] = _CurrentURLToOpen;

			if (_CurrentJavaScriptEvent != null)
			{
				jsEventData["jsEvent"] = CreateEventData(_CurrentJavaScriptEvent.EventName, _CurrentJavaScriptEvent.Parameters);
			}

			JObject eventData = CreateEventData("EVT_NAVIGATE_BROWSER", jsEventData);

			Log.Information(
				"Sending EVT_NAVIGATE_BROWSER to browser. Url: {Url}. HasJavaScriptEvent: {HasJavaScriptEvent}. JavaScriptEvent: {JavaScriptEvent}",
				_CurrentURLToOpen,
				_CurrentJavaScriptEvent != null,
				_CurrentJavaScriptEvent?.EventName);

			// Cleared before sending, so a second call throws even if SendMessage fails.
			_CurrentURLToOpen = null;
			_CurrentJavaScriptEvent = null;

			Service.Instance.SendMessage(eventData.ToString());
		}

		/// <summary>
		/// Only clears _Process when the exiting process is still the tracked one, so the exit of a
		/// process replaced by a later Open leaves the new one tracked.
		/// </summary>
		private void _Process_Exited(object sender, EventArgs e)
		{
			System.Diagnostics.Process process = sender as System.Diagnostics.Process;

			int? processId = null;
			int? exitCode = null;

			if (process != null)
			{
				// Id and ExitCode can throw for a process object in some states; failures leave
				// the values null so the log still runs.
				try
				{
					processId = process.Id;
				}
				catch { }

				try
				{
					exitCode = process.ExitCode;
				}
				catch { }
			}

			Log.Warning(
				"Browser process exited. BrowserPid: {BrowserPid}. ExitCode: {ExitCode}. WasTrackedProcess: {WasTrackedProcess}",
				processId,
				exitCode,
				ReferenceEquals(_Process, process));

			if (ReferenceEquals(_Process, process))
			{
				_Process = null;
			}
		}

		public void Close()
		{
			CloseProcess("Close requested");
		}

		private void CloseProcess(string reason)
		{
			int? processId = null;
			if (_Process != null)
			{
				try
				{
					processId = _Process.Id;
				}
				catch { }
			}

			Log.Information(
				"Browser.CloseProcess requested. Reason: {Reason}. HasProcess: {HasProcess}. BrowserPid: {BrowserPid}. PendingUrl: {PendingUrl}. HasPendingJavaScriptEvent: {HasPendingJavaScriptEvent}",
				reason,
				_Process != null,
				processId,
				_CurrentURLToOpen,
				_CurrentJavaScriptEvent != null);

			if (_Process != null)
			{
				// Defaults to true, so if the state cannot be read no shutdown message is sent.
				bool hasExited = true;

				try
				{
					hasExited = _Process.HasExited;
				}
				catch (Exception exception)
				{
					Log.Warning(exception, "Failed to read browser process state before shutdown. BrowserPid: {BrowserPid}", processId);
				}

				if (!hasExited)
				{
					// Shutdown is asked for by message, not by killing the process; a send failure
					// is logged and not rethrown.
					string message = CreateEventData("EVT_SHUTDOWN").ToString();
					Log.Warning(
						"Sending EVT_SHUTDOWN to browser. Reason: {Reason}. BrowserPid: {BrowserPid}. Message: {Message}",
						reason,
						processId,
						message);

					try
					{
						Service.Instance.SendMessage(message);
					}
					catch (Exception exception)
					{
						Log.Error(exception, "Failed to send EVT_SHUTDOWN to browser. Reason: {Reason}. BrowserPid: {BrowserPid}", reason, processId);
					}
				}
				else
				{
					int? exitCode = null;
					try
					{
						exitCode = _Process.ExitCode;
					}
					catch { }

					Log.Information(
						"Browser process was already exited before shutdown request. Reason: {Reason}. BrowserPid: {BrowserPid}. ExitCode: {ExitCode}",
						reason,
						processId,
						exitCode);
				}
			}

			// Cleared whether or not the shutdown message went out.
			_Process = null;
			_CurrentURLToOpen = null;
			_CurrentJavaScriptEvent = null;
		}

		public void Dispose()
		{
			CloseProcess("Dispose called");
		}

		~Browser()
		{
			CloseProcess("Finalizer called");
		}
	}
}

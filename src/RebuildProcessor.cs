/*
 * Rebuilds the session index on a background thread. On each selected drive it walks every
 * workstation folder and each session folder under it, and checks the session's Session.csv,
 * SessionEvents.csv and SessionIndex.csv. Sessions that pass are written to
 * SessionTable_rebuild.csv and, in SQL mode, inserted or updated through SolvizaDB. Sessions that
 * fail have their folder and database rows deleted, unless verify-only is set. The GUI hears about
 * progress, session errors, log lines and final totals only through BeginInvoke on the passed
 * control. Start checks the setup and launches the thread, and Stop only raises a flag that the
 * loops test.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QualaTra
{
	public class RebuildProcessor
	{
		/// <summary>
		/// Signatures of the GUI callbacks; each BeginInvoke call builds an object array whose
		/// element order and types must match these parameter lists exactly.
		/// </summary>
		public delegate void DelegateUpdateProgress(string sWorkstationPath);
		public delegate void DelegateSessionError(string sSessionId, int nError);
		public delegate void DelegateLogError(string sMessage);
		public delegate void DelegateRebuildComplete(bool bSuccess, int nNumWorkstations, int nNumSessions, int nNumSessionErrors);

		/// <summary>
		/// None makes Start refuse to run; CSV swaps the rebuilt table into place; SQL also writes
		/// each session to the database and deletes the old CSV table.
		/// </summary>
		public enum eIndexMechanism { None, CSV, SQL };

		/// <summary>
		/// A SessionEvents.csv of exactly this many bytes gives error 5.
		/// </summary>
		private const int c_SessionEventsEmptyFileLength = 78;
		/// <summary>
		/// A SessionIndex.csv of exactly this many bytes gives error 7.
		/// </summary>
		private const int c_SessionIndexEmptyFileLength = 93;

		private DelegateUpdateProgress	m_delegateUpdateProgress = null;
		private DelegateSessionError	m_delegateSessionError = null;
		private DelegateLogError		m_delegateLogError = null;
		private DelegateRebuildComplete	m_delegateRebuildComplete = null;

		private Thread					m_thread = null;

		private eIndexMechanism			m_eIM = eIndexMechanism.None;
		private string					m_sConfiguratorName = "";
		private List<string>			m_Drives = null;
		private TextWriter				m_txtWriter = null;
		/// <summary>
		/// Replaced by the caller's control in the full constructor; every callback is marshalled
		/// onto that control's thread.
		/// </summary>
		private Control					m_Gui = new Control();
		/// <summary>
		/// Set by Stop from another thread and tested by the worker after each session, workstation
		/// and drive.
		/// </summary>
		private bool					m_bBreakRequested = false;
		/// <summary>
		/// When set, no callback or trace is posted, so the worker can finish while the form is
		/// closing.
		/// </summary>
		private bool					m_bIsExiting = false;
		private System.Random m_Random = new System.Random(System.DateTime.Now.Millisecond);
		/// <summary>
		/// Written only at the very end of the thread job.
		/// </summary>
		private TimeSpan				m_tsDuration = TimeSpan.Zero;
		private bool					m_bVerifyOnly = false;
		public bool IsExiting { set { m_bIsExiting = value; } }
		public TimeSpan Duration { get { return m_tsDuration; } }
        public RebuildProcessor()
		{
			//If this constructor is called instead of the standard one,
			// the gui (must be passed) won't stay in sync with the progress of the database rebuild
		}
		/// <summary>
		/// Only stores its arguments; Start performs the checks.
		/// </summary>
		public RebuildProcessor(Control gui, DelegateUpdateProgress delegateUpdateProgress, DelegateSessionError delegateSessionError, DelegateLogError delegateLogError, DelegateRebuildComplete delegateRebuildComplete, eIndexMechanism eIM, string sConfiguratorName, List<string> drives, bool bVerifyOnly)
		{
			m_Gui					= gui;
			m_delegateUpdateProgress	= delegateUpdateProgress;
			m_delegateSessionError		= delegateSessionError;
			m_delegateRebuildComplete	= delegateRebuildComplete;
			m_delegateLogError = delegateLogError;
			m_eIM					= eIM;
			m_sConfiguratorName		= sConfiguratorName;
			m_Drives				= drives;
			m_bVerifyOnly			= bVerifyOnly;
		}
		/// <summary>
		/// Only raises the break flag; it does not wait for the worker thread.
		/// </summary>
		~RebuildProcessor()
		{
			Stop();
		}
		public bool IsRunning 
		{
			get 
			{ 
				// False before any Start; after Start it stays true until the thread method
				// returns.
				return (m_thread != null) ? (m_thread.ThreadState != System.Threading.ThreadState.Stopped) : false; 
			}
		}
		/// <summary>
		/// Returns false without starting a thread when the mechanism is None, the SQL connection
		/// check fails, no configurator name is set or no drive is listed.
		/// </summary>
		public bool Start()
		{
			if (m_eIM == eIndexMechanism.None)
			{
				return false;
			}
			if (m_eIM == eIndexMechanism.SQL)
			{
				if (!SolvizaDB.VerifyDbConnection())
				{
					return false; // failed to connect
				}
			}
			if (m_sConfiguratorName == "")
			{
				return false;
			}
			if (m_Drives.Count == 0)
			{
				return false; // no drives selected
			}

			// start processing
			m_bBreakRequested = false;
			// The flag is cleared before the thread starts, so a Stop from an earlier run cannot
			// end this one at once.
			m_thread = new Thread(new ThreadStart(ThreadJob_Rebuild));
			m_thread.Start();
			return true;
		}
		public void Stop()
		{
			m_bBreakRequested = true;
		}

		/// <summary>
		/// Posts the message asynchronously to the log callback and silently drops it when exiting
		/// or when no callback was given.
		/// </summary>
		public void Trace(string sError)
		{
			if(!m_bIsExiting)
			{
				if(m_Gui != null)
				{
					if(m_delegateLogError != null)
					{
						object [] args = new object [1];
						args[0] = sError;
						m_Gui.BeginInvoke(m_delegateLogError, args);
					}
				}
			}
		}

		/// <summary>
		/// Error codes beyond those listed below: 4 and 5 for a missing or empty SessionEvents.csv,
		/// 6 and 7 for SessionIndex.csv, 8 when a valid session's end is not after its start.
		/// </summary>
		private void ThreadJob_Rebuild()
		{
			char [] cDelimiter = { ',' };

			int		nNumWorkstations= 0;	// num of workstation directories found in all drives
			int		nNumSessions	= 0;	// num of session directories found in all workstations
			int		nNumSessionErrors= 0;	// num of session directories that had errors

			// Reset for each drive, so each drive's rebuilt table starts with the first header
			// line found on that drive.
			bool	bSessionTableHeaderWritten = false;

			// Session fields
			string			sSessionId			= "";
			// Only sSessionId and sEvents are reset per session. The other fields keep earlier
			// values but are used only when nError stays 0, and that needs a fully parsed data
			// row.
			DateTime		dtStart				= DateTime.Now;
			DateTime		dtEnd				= DateTime.Now;
			string			sConfiguration_file = "";
			string			sExample_file		= "";
			string			sReport_file		= "";
			string			sResult_file		= "";
			long			lNumberOfDataRecords= 0;
			string			sVersion			= "";
			string			sSite_file			= "";
			long			lVersion_Number		= 0;
			string			sEvents				= "";
			long			lValidSession		= 0;

			// directory reading variables 
			DirectoryInfo [] workstationdirs = null;
			DirectoryInfo [] sessiondirs = null;

			DateTime		dtStartRebuild = DateTime.Now;	//diagnostic info only

			try
			{
				foreach ( string sDrive in m_Drives )
				{
					bSessionTableHeaderWritten = false;
					try
					{
						// Each entry is a bare drive letter: "D" gives "D:\SolvizaServerData" on Windows and
						// "D:/SolvizaServerData" under the working folder on Mono.
						string sDataDir = sDrive + ":" + Path.DirectorySeparatorChar + "SolvizaServerData";
						// A missing data folder throws here; the per-drive catch traces it and
						// moves on to the next drive.
						workstationdirs = new DirectoryInfo(sDataDir).GetDirectories();
						string sSessionTableRebuild = Path.Combine(sDataDir, "SessionTable_rebuild.csv");
						string sSessionTable = Path.Combine(sDataDir, "SessionTable.csv");
						string sSessionTablePrevious = Path.Combine(sDataDir, "SessionTable_previous.csv");

						// StreamWriter overwrites any rebuild file left from an earlier run.
						if (!m_bVerifyOnly)
							m_txtWriter = new StreamWriter(sSessionTableRebuild);

						foreach(DirectoryInfo wdi in workstationdirs)
						{
							if(!m_bIsExiting)
							{
								if(m_Gui != null)
								{
									if(m_delegateUpdateProgress != null)
									{
										object [] args = new object [1];
										args[0] = wdi.FullName;
										// Progress is reported once per workstation folder, not
										// per session.
										m_Gui.BeginInvoke(m_delegateUpdateProgress, args);
									}
								}
							}
							nNumWorkstations++;
							sessiondirs = wdi.GetDirectories();
							foreach(DirectoryInfo sdi in sessiondirs)
							{
								nNumSessions++;
								sSessionId = "";
								sEvents = "";
								string sSessionLine = "";
								int nError = 0;		// 0 = ok, 1 = missing session.csv, 2 = empty session.csv, 3 = nonparsable Session.csv
								string sSessionDirSessionCsv = Path.Combine(sdi.FullName, "Session.csv");
								if (File.Exists(sSessionDirSessionCsv))
								{
									int nLineCounter = 0;
									try 
									{
										TextReader reader = new StreamReader(sSessionDirSessionCsv);
										string sLine;
										while ((sLine = reader.ReadLine()) != null) 
										{
											// When there are several data rows, the last one read
											// is the one written to the rebuilt table.
											sSessionLine = sLine;
											string [] parts = sSessionLine.Split( cDelimiter );
											// A line whose values contain a comma splits into more
											// than 14 parts and so gives error 3.
											if (parts.Length == 14)
											{
												// nLineCounter counts only 14-field lines; the first
												// one is taken as the header.
												if (nLineCounter == 0)
												{
													if (!bSessionTableHeaderWritten)
													{
														if (!m_bVerifyOnly)
															m_txtWriter.WriteLine(sSessionLine);
														bSessionTableHeaderWritten = true;
													}
												}
												else
												{
													// Load the Session info into the SessionTable_rebuild.csv file
													// This is then copied to SessionTable.csv at the end
													try
													{
														sSessionId = parts[1].Trim();
														// Underscores become spaces, so a stamp with an
														// underscore between date and time parses as "date
														// time" in the current culture.
														dtStart	= Convert.ToDateTime(parts[2].Trim().Replace("_", " "));
														dtEnd	= Convert.ToDateTime(parts[3].Trim().Replace("_", " "));
														sConfiguration_file = parts[4].Trim();
														sExample_file = parts[5].Trim();
														sResult_file = parts[6].Trim();
														sReport_file= parts[7].Trim();
														// Values that are not integers or are out of Int32
														// range throw and give error 3.
														lNumberOfDataRecords = Convert.ToInt32( parts[8].Trim() );
														sVersion = parts[9].Trim();
														sSite_file = parts[10].Trim();
														lVersion_Number	= Convert.ToInt32( parts[11].Trim() );
														sEvents = parts[12].Trim();
														lValidSession = Convert.ToInt32( parts[13].Trim() );
													}
													catch
													{
														nError = 3;
													}
													// Checked even after a parse failure, so an events
													// field ending in "(none)" turns error 3 into 2.
													if (sEvents.EndsWith("(none)") )
													{
														nError = 2;
													}
												}
												nLineCounter++;
											}
											else
											{
												nError = 3;
											}
										}
										reader.Close();
										reader.Dispose();
									}
									catch (Exception e)
									{
										nError = 3;
										Trace(e.Message);
									}
									// A file with at most one 14-field line ends here as error 2,
									// overriding 3. For example, a header plus one malformed row
									// leaves the counter at 1, so the session gets error 2.
									if (nLineCounter <= 1)
									{
										nError = 2;
									}
								}
								else
								{
									nError = 1;
								}

								//Remove any directories that have Session Events or Session Index files with the wrong length.
								if (nError == 0)
								{
									// Check the length of the session events file.
									FileInfo fi = new FileInfo(Path.Combine(sdi.FullName, "SessionEvents.csv"));
									// Reached only when Session.csv passed.
									if (!fi.Exists)
									{
										nError = 4;
									}
									else 
									{
										if (fi.Length == c_SessionEventsEmptyFileLength) 
									{
											nError = 5;
									}
								}
								}

								if (nError == 0)
								{
									string sSessionIndexFile = Path.Combine(sdi.FullName, "SessionIndex.csv");
									FileInfo fi = new FileInfo(sSessionIndexFile);
									if (!fi.Exists)
									{
										nError = 6;
									}
									else
									{
										if (fi.Length == c_SessionIndexEmptyFileLength)
										{
											nError = 7;
										}
									}
								}

								if (nError == 0)
								{
									// Only sessions flagged valid must end after they start; equal
									// stamps give error 8.
									if (lValidSession != 0)
									{
										if (dtEnd > dtStart)
										{
											// Ends after it starts: it stays valid.
										}
										else
										{
											nError = 8;
										}
									}
								}
								if (nError == 0)
								{
									if(!m_bVerifyOnly)
									{
									// Write out this session into the  temp file and insert into database
									m_txtWriter.WriteLine( sSessionLine );
										// A new session is inserted with its recordings. An
										// existing one is only updated, and its events are not
										// inserted again.
										if (m_eIM == eIndexMechanism.SQL )
										{
											if (!SolvizaDB.ExistSession(sSessionId))
											{
												if (SolvizaDB.InsertSession(sSessionId, m_sConfiguratorName, sVersion, sConfiguration_file, sExample_file, sResult_file, sReport_file, dtStart, dtEnd, (int)lNumberOfDataRecords, sSite_file, (int)lVersion_Number, lValidSession != 0 ))
												{
													// inserted starter into database, now all all of the events to the database
													bool bRet = true;
													// Events are colon-separated; only entries longer
													// than four characters that start with "EVT_" become
													// recordings.
													string [] events = sEvents.Split( ':' );
													foreach(string sEvent in events)
													{
														if (sEvent.Length > 4)
														{
															if (sEvent.Substring(0,4) == "EVT_")
															{
																bRet &= SolvizaDB.InsertRecording( sEvent, sSessionId );
															}
														}
													}
													if (!bRet)
													{
														Trace( "Solviza DB InsertRecording(s) failed for SessionId = "+sSessionId );
													}
												}
												else
												{
													Trace( "Solviza DB Insert failed for SessionId = "+sSessionId );
												}
											}
											else
											{
												// Update session in database
												if (!SolvizaDB.UpdateSession( sSessionId, m_sConfiguratorName, sVersion, sConfiguration_file, sExample_file, sResult_file, sReport_file, dtStart, dtEnd, (int)lNumberOfDataRecords, sSite_file, (int)lVersion_Number, lValidSession != 0 ))
												{
													Trace( "Solviza DB Update failed for SessionId = "+sSessionId );
												}
											}
										}
									}
								}
								else
								{
									// Errors 2 and 5 mark empty sessions: they are still deleted
									// and reported but are not counted in the error total.
									if (nError != 2 && nError != 5)
									{
										nNumSessionErrors++;
									}
									try
									{
										if(!m_bVerifyOnly)
									{
										// The whole folder is deleted recursively. Database rows
										// are removed only when a session id was parsed, so errors
										// 1 and 2 without an id touch only the disk.
										Directory.Delete( sdi.FullName, true );
										if ( m_eIM == eIndexMechanism.SQL && sSessionId != "" )
										{
											int		nRecordingsDeleted = 0;
											int		nSessionsDeleted = 0;
											// Single quotes in the id are doubled so it fits
											// inside the quoted literal of the filter string.
											SolvizaDB.DeleteSessionWithRecordings("s.SessionID = '" + sSessionId.Replace("'", "''") + "'", ref nSessionsDeleted, ref nRecordingsDeleted);
											if ( nSessionsDeleted == 0 )
											{
												Trace( "SQL: Failed to delete Recordings & Session for SessionId = "+sSessionId );
											}
										}
									}
									// Sent in verify-only mode too, so the GUI lists what would be
									// removed. If the delete throws, the catch traces it and this
									// callback is skipped.
									if(!m_bIsExiting)
									{
										if(m_Gui != null)
										{
											if(m_delegateSessionError != null)
											{
												object [] args = new object [2];
												args[0] = sdi.FullName;
												args[1] = nError;
												m_Gui.BeginInvoke(m_delegateSessionError, args);
											}
										}
									}
									}
									catch (Exception e)
									{
										Trace( e.Message );
									}
								}
								// Breaking here skips the rest of this workstation; the checks
								// after this loop carry the break out of the outer loops.
								if (m_bBreakRequested)
								{
									break;
								}
							}
							if (m_bBreakRequested)
							{
								break;
							}
						}
						// Closed for each drive before its table is swapped.
						if(!m_bVerifyOnly)
						{
							m_txtWriter.Close();
							m_txtWriter.Dispose();
						}
						// After a Stop, the rebuild file and the old table are left as they are.
						if (!m_bBreakRequested)
						{
							if(!m_bVerifyOnly)
							{
								switch (m_eIM)
								{
									case eIndexMechanism.CSV:
									   // Move this new file onto the old file - after saving the old version incase of problems
										try 
										{
											// Deleting a missing file does not throw; the old
											// table is kept aside only when there is one.
											File.Delete(sSessionTablePrevious);
											if (File.Exists(sSessionTable))
												File.Move(sSessionTable, sSessionTablePrevious);
											File.Move(sSessionTableRebuild, sSessionTable);
										}
										catch (Exception e)
										{
											Trace( e.Message );
										}
										break;
									// In SQL mode the old CSV table is deleted and
									// SessionTable_rebuild.csv stays in place.
									case eIndexMechanism.SQL:
										try
										{
											File.Delete(sSessionTable);
										}
										catch(Exception e)
										{
											Trace( e.Message );
										}
										break;
								}
							}
						}
					}
					catch (Exception e)
					{
						// A failure for one drive is traced and the writer closed; the next drive
						// is still processed.
						Trace( e.Message );
						if (m_txtWriter != null)
							m_txtWriter.Close();
					}
					if (m_bBreakRequested)
					{
						break;
					}
				}
			}
			catch 
			{
				// most likely a thread abort
				m_bBreakRequested = true;
			}
			// Success is reported as the inverse of the break flag. A Stop or an exception caught
			// by the outer handler reports failure, while per-drive and per-session failures still
			// report success.
			DateTime dtEndRebuild = DateTime.Now;
			if(!m_bIsExiting)
			{
				if(m_Gui != null)
				{
					if(m_delegateRebuildComplete != null)
					{
						object [] args = new object [4];
						args[0] = !m_bBreakRequested;
						args[1] = nNumWorkstations;
						args[2] = nNumSessions;
						args[3] = nNumSessionErrors;
						m_Gui.BeginInvoke(m_delegateRebuildComplete, args);
					}
				}
			}
			// Set after the completion callback is posted, and that callback runs asynchronously
			// on the GUI thread.
			m_tsDuration = dtEndRebuild - dtStartRebuild;
		}

	}
}

/*
 * Runs as a Windows service that supervises an OpenSSH server and a Node agent as child processes,
 * and also acts as an administrator command-line tool for installing the service and reading or
 * writing its encrypted configuration. Main picks the path from the arguments: configuration
 * operations go to HostConfiguration, single maintenance flags go to the service controls, and no
 * arguments starts the service. OnStart loads the configuration through HostCommon, checks the
 * sshd path, creates a job object, and then launches both children into it. HostCommon keeps the
 * ProgramData folder and the DPAPI-protected host.bin file limited to System and Administrators.
 */
using System;using System.Collections.Generic;using System.Diagnostics;using System.Globalization;using System.IO;using System.Runtime.InteropServices;using System.Security.AccessControl;using System.Security.Principal;
using System.ServiceProcess;using System.Text;using System.Web.Script.Serialization;class S2SService:ServiceBase{[StructLayout(LayoutKind.Sequential)]struct IoCounters{public ulong readOperations,writeOperations,otherOperations,readBytes,writeBytes,otherBytes;}[StructLayout(LayoutKind.Sequential)]struct JobBasic{public long processTime,jobTime;public uint flags;public nuint minWorking,maxWorking;public uint activeProcesses;public nuint affinity;public uint priority,scheduling;}[StructLayout(LayoutKind.Sequential)]struct JobExtended{public JobBasic basic;public IoCounters io;public nuint processMemory,jobMemory,peakProcess,peakJob;}[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Unicode)]struct Failure{public uint reset;public string reboot,command;public uint count;public IntPtr actions;}struct Action{public int type;public uint delay;}[DllImport("kernel32.dll",CharSet=CharSet.Unicode)]static extern IntPtr CreateJobObject(IntPtr attributes,string name);[DllImport("kernel32.dll",SetLastError=true)]static extern bool SetInformationJobObject(IntPtr handle,int type,ref JobExtended limits,uint size);[DllImport("kernel32.dll",SetLastError=true)]static extern bool AssignProcessToJobObject(IntPtr handle,IntPtr process);[DllImport("kernel32.dll")]static extern bool CloseHandle(IntPtr handle);[DllImport("advapi32.dll",SetLastError=true,CharSet=CharSet.Unicode)]static extern IntPtr OpenSCManager(string machine,string database,uint access);[DllImport("advapi32.dll",SetLastError=true,CharSet=CharSet.Unicode)]static extern IntPtr CreateService(IntPtr manager,string name,string display,uint access,uint type,uint start,uint error,string binary,string group,IntPtr tag,string deps,string account,string password);[DllImport("advapi32.dll",SetLastError=true,CharSet=CharSet.Unicode)]static extern IntPtr OpenService(IntPtr manager,string name,uint access);[DllImport("advapi32.dll")]static extern bool DeleteService(IntPtr service);[DllImport("advapi32.dll")]static extern bool CloseServiceHandle(IntPtr service);[DllImport("advapi32.dll",SetLastError=true,CharSet=CharSet.Unicode)]static extern bool ChangeServiceConfig2(IntPtr service,int level,ref Failure info);
/// <summary>
/// Parent of the executable's folder; it is the children's working directory and the base for
/// runtime\node.exe and src\agent.mjs.
/// </summary>
readonly string root=Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,".."));
/// <summary>
/// The Exited handlers read stopping to tell an expected shutdown from a crash; StartChild needs
/// job to be created first.
/// </summary>
Process ssh,agent;bool stopping;IntPtr job=IntPtr.Zero;
/// <summary>
/// AutoLog is off, so the base class writes no event log entries; output goes only through Log.
/// </summary>
public S2SService(){ServiceName=HostCommon.ServiceName;CanStop=true;CanShutdown=true;AutoLog=false;}
/// <summary>
/// Any embedded double quote is rejected, because it would break the quoted command-line argument;
/// C:\a b becomes "C:\a b".
/// </summary>
static string Quote(string value){if(value.IndexOf('"')>=0)throw new IOException("Invalid installation path.");return "\""+value+"\"";}
Process StartChild(string file,string arguments,bool input){
// Node-specific variables inherited from the service environment are removed so they cannot change
// how the agent's runtime loads, and PATH is reduced to System32 and the Windows PowerShell
// folder.
var info=new ProcessStartInfo(file,arguments){WorkingDirectory=root,UseShellExecute=false,CreateNoWindow=true,RedirectStandardOutput=true,RedirectStandardError=true,RedirectStandardInput=input};info.EnvironmentVariables.Remove("NODE_OPTIONS");info.EnvironmentVariables.Remove("NODE_PATH");info.EnvironmentVariables.Remove("ELECTRON_RUN_AS_NODE");info.EnvironmentVariables["PATH"]=Environment.GetFolderPath(Environment.SpecialFolder.System)+";"+Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),"System32","WindowsPowerShell","v1.0");
var p=new Process{StartInfo=info,EnableRaisingEvents=true};
// Both streams feed Log, which ignores the null line sent at end of stream.
p.OutputDataReceived+=delegate(object s,DataReceivedEventArgs e){Log(e.Data);};p.ErrorDataReceived+=delegate(object s,DataReceivedEventArgs e){Log(e.Data);};
// Unless a stop is in progress, a clean agent exit (the only child with redirected input) queues
// an ordinary service Stop on the thread pool, while any sshd exit or a non-zero agent exit ends
// this whole process with code 1.
p.Exited+=delegate{if(!stopping){if(input&&p.ExitCode==0)System.Threading.ThreadPool.QueueUserWorkItem(delegate{Stop();});else Environment.Exit(1);}};p.Start();
if(!AssignProcessToJobObject(job,p.Handle)){stopping=true;try{p.Kill();}catch{}throw new Exception("Could not supervise the CLI Host process tree.");}
// Only lines that start with the host prefix and are at most 512 characters are kept; once the log
// passes 256 KiB it is deleted and restarted, and the lock serialises callbacks from both
// children's streams.
p.BeginOutputReadLine();p.BeginErrorReadLine();return p;}void Log(string value){if(string.IsNullOrEmpty(value)||!value.StartsWith("Screen2Screen Windows CLI Host:")||value.Length>512)return;try{string file=Path.Combine(HostCommon.DataDir,"service.log");lock(this){if(File.Exists(file)&&new FileInfo(file).Length>256*1024)File.Delete(file);File.AppendAllText(file,DateTime.UtcNow.ToString("o")+" "+value+Environment.NewLine);}}catch{}}
protected override void OnStart(string[] args){
// The SID check requires the LocalSystem account; SecureDirectory then rejects a data folder that
// is a reparse point or has a foreign owner.
if(WindowsIdentity.GetCurrent().User.Value!="S-1-5-18")throw new Exception("CLI Host must run as LocalSystem.");HostCommon.SecureDirectory();
// A missing or incomplete configuration makes OnStart return without children. A missing sshdPath
// yields an empty string, and GetFullPath then throws. The full path must equal sshd.exe in one of
// three folders, compared case-insensitively, for example C:\Windows\System32\OpenSSH\sshd.exe,
// and neither the file nor its folder may be a reparse point.
var config=HostCommon.Load();if(config==null||!config.ContainsKey("settings")||!config.ContainsKey("credentials"))return;var settings=config["settings"] as Dictionary<string,object>;string sshd=Path.GetFullPath(HostCommon.Text(settings,"sshdPath"));string[] roots={Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),"OpenSSH"),Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"OpenSSH"),Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"OpenSSH-Win64")};bool trusted=false;foreach(string folder in roots)if(string.Equals(sshd,Path.Combine(folder,"sshd.exe"),StringComparison.OrdinalIgnoreCase))trusted=true;if(!trusted||!File.Exists(sshd)||(File.GetAttributes(sshd)&FileAttributes.ReparsePoint)!=0||(File.GetAttributes(Path.GetDirectoryName(sshd))&FileAttributes.ReparsePoint)!=0)throw new Exception("OpenSSH must use a protected Windows or Program Files installation.");
// The job must exist before either child starts, because StartChild assigns each process to it
// using the extended limit information set here.
job=CreateJobObject(IntPtr.Zero,null);var limits=new JobExtended();limits.basic.flags=0x00002000;if(job==IntPtr.Zero||!SetInformationJobObject(job,9,ref limits,(uint)Marshal.SizeOf(typeof(JobExtended))))throw new Exception("Could not supervise the CLI Host process tree.");
// sshd gets no stdin redirection; the agent does, so OnStop can ask it to exit gracefully.
ssh=StartChild(sshd,"-D -f "+Quote(Path.Combine(HostCommon.DataDir,"sshd_config")),false);agent=StartChild(Path.Combine(root,"runtime","node.exe"),Quote(Path.Combine(root,"src","agent.mjs")),true);}
/// <summary>
/// Forces the process to exit if it is still running, waits up to 3 seconds, ignores errors, and
/// always disposes the process.
/// </summary>
void StopChild(Process process){if(process==null)return;try{if(!process.HasExited)process.Kill();process.WaitForExit(3000);}catch{}finally{process.Dispose();}}
/// <summary>
/// Setting stopping first keeps the Exited handlers quiet. The agent gets a stop line and up to 6
/// seconds to exit on its own before StopChild kills it; sshd is killed directly, then the job
/// handle is closed and cleared.
/// </summary>
protected override void OnStop(){stopping=true;try{if(agent!=null&&!agent.HasExited){agent.StandardInput.WriteLine("stop");agent.StandardInput.Flush();agent.WaitForExit(6000);}}catch{}StopChild(agent);StopChild(ssh);if(job!=IntPtr.Zero){CloseHandle(job);job=IntPtr.Zero;}}
protected override void OnShutdown(){OnStop();}
/// <summary>
/// Registers this executable, quoted and with no arguments, so the service control manager starts
/// it through the no-argument branch of Main. It writes three failure actions, each of type 1 with
/// a 2000 ms delay and a reset value of 60, into unmanaged memory that is freed once
/// ChangeServiceConfig2 returns. Both handles are closed in finally.
/// </summary>
static void Install(){IntPtr manager=OpenSCManager(null,null,0x3);if(manager==IntPtr.Zero)throw new Exception();IntPtr service=IntPtr.Zero;try{service=CreateService(manager,HostCommon.ServiceName,"Screen2Screen Windows CLI Host",0xF01FF,0x10,2,1,Quote(Process.GetCurrentProcess().MainModule.FileName),null,IntPtr.Zero,null,null,null);if(service==IntPtr.Zero)throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());int size=Marshal.SizeOf(typeof(Action));IntPtr actions=Marshal.AllocHGlobal(size*3);try{for(int i=0;i<3;i++){Marshal.StructureToPtr(new Action{type=1,delay=2000},new IntPtr(actions.ToInt64()+i*size),false);}var failure=new Failure{reset=60,count=3,actions=actions};if(!ChangeServiceConfig2(service,2,ref failure))throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());}finally{Marshal.FreeHGlobal(actions);}}finally{if(service!=IntPtr.Zero)CloseServiceHandle(service);CloseServiceHandle(manager);}}
/// <summary>
/// Configuration operations are checked first and carry their own administrator check and error
/// handling.
/// </summary>
static int Main(string[] args){try{if(HostConfiguration.Handles(args))return HostConfiguration.Run(args);
// Needs no administrator rights: it checks the data path suffix, confirms that --install is not a
// configuration operation but --read is, runs the configuration self-test, and quotes a path
// without quotes.
if(args.Length==1&&args[0]=="--self-test"){if(!HostCommon.DataDir.EndsWith("Screen2Screen CLI Host")||HostConfiguration.Handles(new[]{"--install"})||!HostConfiguration.Handles(new[]{"--read","credentials"}))throw new Exception();if(HostConfiguration.Run(new[]{"--self-test"})!=0)throw new Exception();Quote("C:\\Program Files\\fixture");Console.WriteLine("Service/configuration boundary self-test passed; no service installed or started.");return 0;}
// Each maintenance flag requires Administrators membership. --start waits up to 30 seconds for
// Running. --uninstall stops the service first; if the service cannot be opened, nothing is
// deleted and it still returns 0.
if(args.Length==1){if(!HostCommon.Administrator())throw new Exception();switch(args[0]){case "--install":Install();break;case "--stop":HostCommon.StopService();break;case "--start":using(var controller=new ServiceController(HostCommon.ServiceName)){controller.Start();controller.WaitForStatus(ServiceControllerStatus.Running,TimeSpan.FromSeconds(30));}break;case "--uninstall":HostCommon.StopService();IntPtr manager=OpenSCManager(null,null,1),service=OpenService(manager,HostCommon.ServiceName,65536);try{if(service!=IntPtr.Zero&&!DeleteService(service))throw new Exception();}finally{if(service!=IntPtr.Zero)CloseServiceHandle(service);if(manager!=IntPtr.Zero)CloseServiceHandle(manager);}break;default:throw new Exception();}return 0;}
// Any exception in any branch ends up as the same generic message and exit code 1, so details are
// never printed.
if(args.Length!=0)throw new ArgumentException("Unsupported operation.");ServiceBase.Run(new S2SService());return 0;}catch{Console.Error.WriteLine("CLI Host service operation failed. Check administrator access and installation requirements.");return 1;}
}}
/// <summary>
/// Handles the administrator command-line operations on the host configuration, accepting only a
/// fixed set of operations and top-level field names.
/// </summary>
internal static class HostConfiguration{
/// <summary>
/// --self-test is not listed, so Main only reaches Run for it through its own explicit call.
/// </summary>
internal static bool Handles(string[] args){return args.Length>0&&Array.IndexOf(new[]{"--paths","--service-check","--configured","--prepare","--secure-ssh","--read","--write"},args[0])>=0;}
/// <summary>
/// --read and --write can only touch these top-level keys; a value such as ../outside is rejected.
/// </summary>
static bool Field(string value){return Array.IndexOf(new[]{"credentials","settings","pending","status","installation","pairing"},value)>=0;}
/// <summary>
/// Load returns null both when host.bin is absent and when it cannot be opened. An existing but
/// unreadable file throws here, so --write never replaces it with a new empty configuration.
/// </summary>
static Dictionary<string,object> Read(){Dictionary<string,object> config=HostCommon.Load();if(config==null&&File.Exists(Path.Combine(HostCommon.DataDir,"host.bin")))throw new InvalidDataException("Stored Host configuration could not be opened.");return config??new Dictionary<string,object>();}
/// <summary>
/// --paths and --service-check run without administrator rights; every later operation requires
/// them.
/// </summary>
internal static int Run(string[] args){ try {
// Round-trips a fixed sample through machine-scope DPAPI and checks the field whitelist, without
// opening host.bin.
if(args.Length==1&&args[0]=="--self-test"){byte[] sample=Encoding.UTF8.GetBytes("fixture-not-a-real-credential"),protectedSample=System.Security.Cryptography.ProtectedData.Protect(sample,null,System.Security.Cryptography.DataProtectionScope.LocalMachine),restored=System.Security.Cryptography.ProtectedData.Unprotect(protectedSample,null,System.Security.Cryptography.DataProtectionScope.LocalMachine);if(Encoding.UTF8.GetString(sample)!=Encoding.UTF8.GetString(restored)||Field("../outside")||!Field("credentials"))throw new Exception("Configuration guard regression.");Console.WriteLine("CLI config guard self-test passed: DPAPI round trip and field boundary; no production configuration accessed.");return 0;}
// Prints an object with dataDir and service keys.
if(args.Length==1&&args[0]=="--paths"){Console.WriteLine(HostCommon.Json.Serialize(HostCommon.Obj("dataDir",HostCommon.DataDir,"service",HostCommon.ServiceName)));return 0;}
if(args.Length==1&&args[0]=="--service-check"){if(WindowsIdentity.GetCurrent().User.Value!="S-1-5-18")throw new Exception("The agent must run in its Windows service.");Console.WriteLine("ok");return 0;}
if(!HostCommon.Administrator())throw new Exception("An Administrator terminal is required.");
// Prints true only when a credentials key exists; an unreadable file throws through Read and exits
// with 1.
if(args.Length==1&&args[0]=="--configured"){var config=Read();Console.WriteLine(config.ContainsKey("credentials")?"true":"false");return 0;}
if(args.Length==1&&args[0]=="--prepare"){HostCommon.SecureDirectory();return 0;}
// Each of the six files must exist and must not be a reparse point. Its ACL is replaced with a
// protected one owned by Administrators, with full control for System and Administrators only. A
// missing file stops the loop, but earlier files keep their new ACL.
if(args.Length==1&&args[0]=="--secure-ssh"){HostCommon.SecureDirectory();string[] files={"ssh_host_ed25519_key","ssh_host_ed25519_key.pub","client_ed25519","client_ed25519.pub","authorized_keys","sshd_config"};foreach(string file in files){string full=Path.Combine(HostCommon.DataDir,file);if(!File.Exists(full)||(File.GetAttributes(full)&FileAttributes.ReparsePoint)!=0)throw new IOException("Unsafe SSH file.");FileSecurity security=new FileSecurity();security.SetAccessRuleProtection(true,false);security.SetOwner(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid,null));foreach(WellKnownSidType sid in new[]{WellKnownSidType.LocalSystemSid,WellKnownSidType.BuiltinAdministratorsSid})security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid,null),FileSystemRights.FullControl,AccessControlType.Allow));File.SetAccessControl(full,security);}return 0;}
// Prints the field as JSON, or null when it is absent.
if(args.Length==2&&Field(args[1])&&args[0]=="--read"){HostCommon.SecureDirectory();Dictionary<string,object> config=Read();Console.WriteLine(HostCommon.Json.Serialize(config.ContainsKey(args[1])?config[args[1]]:null));return 0;}
// Takes one line of at most 64K characters from stdin as JSON. The lock file is opened with no
// sharing, retried 30 times at 100 ms (about 3 seconds), so concurrent writers queue instead of
// overwriting each other.
if(args.Length==2&&Field(args[1])&&args[0]=="--write"){HostCommon.SecureDirectory();string line=HostCommon.ReadLine(Console.In);if(line==null)throw new Exception("Missing configuration.");object value=HostCommon.Json.DeserializeObject(line);FileStream file=null;for(int i=0;i<30&&file==null;i++){try{file=new FileStream(Path.Combine(HostCommon.DataDir,"config.lock"),FileMode.OpenOrCreate,FileAccess.ReadWrite,FileShare.None);}catch(IOException){System.Threading.Thread.Sleep(100);}}if(file==null)throw new IOException("Configuration is busy.");
// Read, change and save all happen while the lock handle is open; a JSON null removes the field.
// The lock file itself remains afterwards.
using(file){Dictionary<string,object> current=Read();if(value==null)current.Remove(args[1]);else current[args[1]]=value;HostCommon.Save(current);}return 0;}
throw new Exception("Unsupported CLI configuration operation.");}catch{Console.Error.WriteLine("CLI Host configuration is unavailable. Check administrator access and the installation.");return 1;}}
}
/// <summary>
/// Machine-wide ProgramData location holding host.bin, sshd_config, keys and service.log.
/// </summary>
internal static class HostCommon {internal static readonly string DataDir=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"Screen2Screen CLI Host");
internal const string ServiceName="Screen2ScreenCliHost";
/// <summary>
/// A new serializer on every access; both serialising and parsing are limited to 64K characters.
/// </summary>
internal static JavaScriptSerializer Json{get{return new JavaScriptSerializer{MaxJsonLength=1024*64};}}
/// <summary>
/// Returns an empty string for a null dictionary or missing key; a null value also converts to an
/// empty string.
/// </summary>
internal static string Text(Dictionary<string,object> d,string key){return d==null||!d.ContainsKey(key)?"":Convert.ToString(d[key]);}
/// <summary>
/// Arguments alternate key and value; an odd count throws, and a repeated key keeps its last value.
/// </summary>
internal static Dictionary<string,object> Obj(params object[] pairs){Dictionary<string,object> d=new Dictionary<string,object>();for(int i=0;i<pairs.Length;i+=2)d[(string)pairs[i]]=pairs[i+1];return d;}
/// <summary>
/// Accepts only the LocalSystem and Administrators SIDs as owners.
/// </summary>
internal static bool TrustedOwner(string owner){return owner=="S-1-5-18"||owner=="S-1-5-32-544";}
/// <summary>
/// Reads character by character up to LF and drops every CR, so {"a":1} followed by CRLF returns
/// {"a":1}. More than 65536 characters throws. Null is returned only at end of input with nothing
/// read, while text without a final newline is still returned.
/// </summary>
internal static string ReadLine(TextReader reader){StringBuilder b=new StringBuilder();int value;while((value=reader.Read())!=-1){if(value==10)break;if(value!=13)b.Append((char)value);if(b.Length>1024*64)throw new InvalidDataException("Local request too large.");}return value==-1&&b.Length==0?null:b.ToString();}
/// <summary>
/// An existing folder is checked before its ACL is rewritten, so a reparse point or a folder owned
/// by another account is rejected rather than taken over.
/// </summary>
internal static void SecureDirectory(){if(Directory.Exists(DataDir)){if((File.GetAttributes(DataDir)&FileAttributes.ReparsePoint)!=0)throw new System.Security.SecurityException("Untrusted Host data path.");if(!TrustedOwner(Directory.GetAccessControl(DataDir).GetOwner(typeof(SecurityIdentifier)).Value))throw new System.Security.SecurityException("Host data folder must be owned by System or Administrators.");}
// Replaces the ACL with a protected one, owned by Administrators, with full control for System and
// Administrators, inherited by subfolders and files.
Directory.CreateDirectory(DataDir);DirectorySecurity security=new DirectorySecurity();security.SetAccessRuleProtection(true,false);security.SetOwner(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid,null));foreach(WellKnownSidType sid in new[]{WellKnownSidType.LocalSystemSid,WellKnownSidType.BuiltinAdministratorsSid})security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid,null),FileSystemRights.FullControl,InheritanceFlags.ContainerInherit|InheritanceFlags.ObjectInherit,PropagationFlags.None,AccessControlType.Allow));Directory.SetAccessControl(DataDir,security);}
/// <summary>
/// The encrypted data first goes to a unique temp file in the same folder, which then replaces
/// host.bin or is moved into place; replacing is refused when host.bin is a reparse point. The
/// file's ACL is reset afterwards.
/// </summary>
internal static void Save(Dictionary<string,object> value){SecureDirectory();byte[] data=System.Security.Cryptography.ProtectedData.Protect(Encoding.UTF8.GetBytes(Json.Serialize(value)),null,System.Security.Cryptography.DataProtectionScope.LocalMachine);string final=Path.Combine(DataDir,"host.bin");string temp=Path.Combine(DataDir,"config-"+Guid.NewGuid().ToString("N")+".tmp");using(FileStream stream=new FileStream(temp,FileMode.CreateNew,FileAccess.Write,FileShare.None))stream.Write(data,0,data.Length);if(File.Exists(final)){if((File.GetAttributes(final)&FileAttributes.ReparsePoint)!=0)throw new System.Security.SecurityException();File.Replace(temp,final,null);}else File.Move(temp,final);FileSecurity security=new FileSecurity();security.SetAccessRuleProtection(true,false);security.SetOwner(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid,null));foreach(WellKnownSidType sid in new[]{WellKnownSidType.LocalSystemSid,WellKnownSidType.BuiltinAdministratorsSid})security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid,null),FileSystemRights.FullControl,AccessControlType.Allow));File.SetAccessControl(final,security);}
/// <summary>
/// Any failure, including a missing file, a reparse point, an untrusted owner, a decryption error
/// or bad JSON, yields null.
/// </summary>
internal static Dictionary<string,object> Load(){try{string file=Path.Combine(DataDir,"host.bin");string owner=File.GetAccessControl(file).GetOwner(typeof(SecurityIdentifier)).Value;if((File.GetAttributes(file)&FileAttributes.ReparsePoint)!=0||!TrustedOwner(owner))return null;return Json.Deserialize<Dictionary<string,object>>(Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(File.ReadAllBytes(file),null,System.Security.Cryptography.DataProtectionScope.LocalMachine)));}catch{return null;}}
internal static bool Administrator(){return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);}
/// <summary>
/// A missing service raises InvalidOperationException, which is ignored; a timeout after 25 seconds
/// is not caught and reaches the caller.
/// </summary>
internal static void StopService(){try{using(var controller=new ServiceController(ServiceName)){if(controller.Status!=ServiceControllerStatus.Stopped){controller.Stop();controller.WaitForStatus(ServiceControllerStatus.Stopped,TimeSpan.FromSeconds(25));}}}catch(InvalidOperationException){}}
}

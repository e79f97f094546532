/*
 * Calls each job of the library once and prints what it gives. Run it from the project root with
 * mono examples/bin/Debug/net48/Example.exe; it needs openssl on the PATH.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using DrateRia;

public class Item
{
    public string Name;
    public int Count;
}

public static class Program
{
    public static void Main()
    {
        // A fixed folder under the temp directory; CreateDirectory does nothing when it already
        // exists, so every run reuses the same folder.
        var folder = Path.Combine(Path.GetTempPath(), "drateria-example");
        Directory.CreateDirectory(folder);
        // LogHelper's settings are static and are set before LogAppLaunch so that the launch entry
        // lands in this file, which is read back at the end.
        LogHelper.LogFileName = Path.Combine(folder, "example.log");
        LogHelper.AppName = "Example";
        LogHelper.AppVersion = "1.0";
        LogHelper.LogAppLaunch("Example", false);

        Console.WriteLine("MD5 of hello: " + CryptHelper.MD5("hello"));
        Console.WriteLine("file= in cmd=open&file=a.txt: " + CommandParser.GetParam("cmd=open&file=a.txt", "file="));
        // Item keeps its implicit parameterless constructor; the tests expect SerializeObject to
        // give empty text for a type without one.
        var xml = EncodeHelper.SerializeObject(new Item {Name = "box", Count = 3});
        Console.WriteLine("XML: " + xml + " gives back " + EncodeHelper.DeserializeObject<Item>(xml).Name);
        Console.WriteLine("Connection help: " + ConnectionHelpRequestHelper.ConnectionHelpString("Example", 8080));

        var p12 = Path.Combine(folder, "example.p12");
        CertificateService.CreateCertificate("Example", Path.Combine(folder, "example.pem"), p12, "openssl", "/usr/lib/ssl/openssl.cnf");
        // FileInfo.Length throws FileNotFoundException if CreateCertificate wrote no .p12 file.
        Console.WriteLine("Certificate: " + p12 + ", " + new FileInfo(p12).Length + " bytes");

        var bonjour = BonjourService.Instance;
        // The responder path is relative, so it resolves against the current directory.
        bonjour.Advertise(8080, "stubs/mDNSResponder", "_example._tcp", new Hashtable {{"version", "1.0"}});
        bonjour.Browse("_example._tcp", "stubs/mDNSResponder");
        // A single fixed wait: BrowseSuccess is read only once, so an answer that arrives later
        // than one second still prints false; ServiceTests polls for up to five seconds instead.
        Thread.Sleep(1000);
        Console.WriteLine("Browse found the advertised service: " + bonjour.BrowseSuccess);
        // The browse is stopped first; the tests expect Deadvertise to end the responder process.
        bonjour.StopBrowse();
        bonjour.Deadvertise();

        Console.WriteLine("Log:" + Environment.NewLine + File.ReadAllText(LogHelper.LogFileName));
    }
}

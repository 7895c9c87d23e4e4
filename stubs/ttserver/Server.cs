// Stand-in for the defect-tracking server that ttsoap.ttsoapcgi calls; not the real product.
// Serves its SOAP interface (RPC/encoded) on 127.0.0.1:<port>; the work is done by Store.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using ttsoap;

namespace ttserver {
   public class Server {
      const String SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
      const String EncNs = "http://schemas.xmlsoap.org/soap/encoding/";
      const String Ns = "urn:testtrack-interface";
      readonly HttpListener listener = new HttpListener();
      readonly Store store;

      /// <summary>ttserver.exe PORT [SEED]: serves until it is killed.</summary>
      public static void Main(String[] args) {
         new Server(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ttseed.xml"));
         Console.WriteLine("ttserver listening on 127.0.0.1:{0}", args[0]);
         Thread.Sleep(Timeout.Infinite);
      }

      public Server(int port, String seedFile) {
         store = new Store(seedFile);
         listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
         listener.Start();
         new Thread(Serve) { IsBackground = true }.Start();
      }

      public void Stop() {
         listener.Close();
      }

      void Serve() {
         while (true) {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); } catch (Exception) { return; }
            Handle(ctx);
         }
      }

      /// <summary>
      /// The first element in the Body names the operation; its arguments are read with the
      /// proxy method's own SOAP metadata, and the Store method of the same name does the work.
      /// </summary>
      void Handle(HttpListenerContext ctx) {
         var output = new MemoryStream();
         var w = XmlWriter.Create(output, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
         w.WriteStartElement("soap", "Envelope", SoapNs);
         w.WriteAttributeString("xmlns", "soapenc", null, EncNs);
         w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
         w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
         w.WriteStartElement("soap", "Body", SoapNs);
         try {
            XmlReader reader = XmlReader.Create(ctx.Request.InputStream);
            reader.ReadStartElement("Envelope", SoapNs);
            reader.MoveToContent();
            if (reader.LocalName == "Header") reader.Skip();
            reader.ReadStartElement("Body", SoapNs);
            reader.MoveToContent();
            String op = reader.LocalName;
            MethodInfo proxy = typeof(ttsoapcgi).GetMethod(op);
            MethodInfo impl = typeof(Store).GetMethod(op);
            if (proxy == null || impl == null) throw new Exception("Unknown operation " + op);
            XmlSerializer[] s = XmlSerializer.FromMappings(Mappings(proxy));
            var args = (object[])s[0].Deserialize(reader, EncNs);
            object result;
            try { result = impl.Invoke(store, args); } catch (TargetInvocationException e) { throw e.InnerException; }
            w.WriteAttributeString("soap", "encodingStyle", SoapNs, EncNs);
            s[1].Serialize(w, new object[] { result }, null, EncNs);
         } catch (Exception e) {
            ctx.Response.StatusCode = 500;
            w.WriteStartElement("soap", "Fault", SoapNs);
            w.WriteElementString("faultcode", "soap:Server");
            w.WriteElementString("faultstring", e.Message);
            w.WriteElementString("detail", "");
            w.WriteEndElement();
         }
         w.WriteEndElement();
         w.WriteEndElement();
         w.Flush();
         ctx.Response.ContentType = "text/xml; charset=utf-8";
         ctx.Response.OutputStream.Write(output.ToArray(), 0, (int)output.Length);
         ctx.Response.Close();
      }

      /// <summary>Request and response mappings: the element op and opResponse, in Ns.</summary>
      static XmlMembersMapping[] Mappings(MethodInfo m) {
         var importer = new SoapReflectionImporter();
         importer.IncludeTypes(typeof(ttsoapcgi));
         var request = m.GetParameters().Select(p => new XmlReflectionMember { MemberName = p.Name, MemberType = p.ParameterType }).ToArray();
         var ret = (SoapElementAttribute)m.ReturnTypeCustomAttributes.GetCustomAttributes(typeof(SoapElementAttribute), false)[0];
         var response = new[] { new XmlReflectionMember { MemberName = ret.ElementName, MemberType = m.ReturnType } };
         return new[] {
            importer.ImportMembersMapping(m.Name, Ns, request, true, true, false),
            importer.ImportMembersMapping(m.Name + "Response", Ns, response, true, true, false) };
      }
   }
}

/*
 * Client proxy for a SOAP RPC web service. Each public synchronous method packs its arguments into
 * an object array in parameter order, passes it with its own method name to the base class Invoke,
 * and casts the first element of the returned array to its result type. Each call also has a
 * Begin/End pair that does the same through BeginInvoke and EndInvoke, so the result is collected
 * later from the IAsyncResult. DatabaseLogon returns a long cookie that every other call except
 * getDatabaseList takes as its first argument, and DatabaseLogoff takes it back, so callers log on
 * first and log off last. The class adds no fields; the endpoint is the inherited Url, set in the
 * constructor, and each request goes to whatever Url holds when it is sent.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ttsoap {
   /// <summary>
   /// The proxy uses SOAP encoding, so its serializer must be told about every type that can appear
   /// in a message under a different declared type. Each SoapInclude here registers one such type,
   /// and removing one makes an instance of it fail to serialize or deserialize when it turns up in
   /// a request or response. DebuggerStepThrough makes the debugger step over these wrappers rather
   /// than into them, and DesignerCategory("code") makes the IDE open the class as code instead of
   /// a component designer. The binding attribute ties the class to the named binding in the
   /// service namespace.
   /// </summary>
   [SoapInclude(typeof(CDatabaseTable))]
   [SoapInclude(typeof(CDatabase))]
   [DesignerCategory("code")]
   [WebServiceBinding(Name = "ttsoapcgiBinding", Namespace = "urn:testtrack-interface")]
   [SoapInclude(typeof(CUserLicense))]
   [SoapInclude(typeof(CDefectEventDefinition))]
   [SoapInclude(typeof(CItemWithDBRecordId))]
   [SoapInclude(typeof(CRecordData))]
   [SoapInclude(typeof(CRecordRowSoap))]
   [SoapInclude(typeof(CFilter))]
   [SoapInclude(typeof(CTableColumn))]
   [SoapInclude(typeof(CFieldValue))]
   [SoapInclude(typeof(CTableField))]
   [DebuggerStepThrough]
   public class ttsoapcgi : SoapHttpClientProtocol {
      /// <summary>
      /// Ns is the namespace of every request and response wrapper element. The SOAP action strings
      /// repeat the same text as literals, so changing Ns alone leaves the actions as they were,
      /// and the two would then disagree.
      /// </summary>
      const String Ns = "urn:testtrack-interface";

      /// <summary>
      /// Takes the endpoint from the appSettings key "ttsoap.ttsoapcgi" when it is set, else the
      /// default. Callers can assign Url before the first call to reach another server.
      /// </summary>
      public ttsoapcgi() {
         // ConfigurationManager.AppSettings returns null when the key is absent, which is the case
         // the next line tests. The setting is read only here, so a change to the config file
         // after construction reaches this instance only if Url is assigned again.
         String url = System.Configuration.ConfigurationManager.AppSettings["ttsoap.ttsoapcgi"];
         // Url is the inherited endpoint property. Because it is read at each call, the caller in
         // ReportError can print it before every call and see the address that call will use.
         this.Url = url != null ? url : "http://192.168.10.2:8080/scripts/ttsoapcgi.exe";
      }

      /// <summary>
      /// SoapRpcMethod sets the SOAPAction header, marks the call as RPC style with the default
      /// encoded use, and puts the request and response wrappers in Ns. SoapElement names the
      /// response element that carries the return value, here pDBList, and the serializer looks for
      /// that name when it reads the reply.
      /// </summary>
      [SoapRpcMethod("urn:testtrack-interface#getDatabaseList", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pDBList")]
      public CDatabase[] getDatabaseList() {
         // Invoke finds the method's attributes and parameter list by the name string, so the
         // string must equal the C# method name exactly. It returns an object array with the
         // return value first, hence the [0]. This call takes no cookie and sends an empty
         // argument array, which lets the caller in ReportError make it after DatabaseLogoff. If
         // the reply carries no array, the cast passes null through, and the caller's use of
         // Length would then throw.
         return (CDatabase[])Invoke("getDatabaseList", new object[0])[0];
      }
      /// <summary>
      /// BeginInvoke uses the name to look up the layout declared on the synchronous
      /// getDatabaseList, since the Begin and End methods carry no attributes of their own. The
      /// callback runs when the reply arrives, and asyncState comes back as the AsyncState of the
      /// returned IAsyncResult.
      /// </summary>
      public IAsyncResult BegingetDatabaseList(AsyncCallback callback, object asyncState) {
         return BeginInvoke("getDatabaseList", new object[0], callback, asyncState);
      }
      public CDatabase[] EndgetDatabaseList(IAsyncResult asyncResult) {
         // EndInvoke must receive the IAsyncResult returned by BegingetDatabaseList. It waits if
         // the call has not finished, and a SOAP fault is raised here as a SoapException rather
         // than in the Begin call.
         return (CDatabase[])EndInvoke(asyncResult)[0];
      }

      /// <summary>
      /// The response element Cookie carries the session value. In ReportError the long returned
      /// here is printed and then passed unchanged to getDefect and DatabaseLogoff.
      /// </summary>
      [SoapRpcMethod("urn:testtrack-interface#DatabaseLogon", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("Cookie")]
      public long DatabaseLogon(String dbname, String username, String password) {
         // The array order dbname, username, password must match the parameter order, because the
         // proxy maps values to parameters by position and names each request element after its
         // parameter. Renaming a parameter therefore changes the XML the server receives. The cast
         // to long is an unboxing, so the deserialized value must be exactly a long; a missing
         // value would make it throw instead of giving zero.
         return (long)Invoke("DatabaseLogon", new object[] { dbname, username, password })[0];
      }
      /// <summary>
      /// BeginDatabaseLogon and BeginDatabaseLogoff are the only Begin methods that take no cookie,
      /// apart from BegingetDatabaseList. An asynchronous logon has to finish in EndDatabaseLogon
      /// before its cookie can be passed to any other call.
      /// </summary>
      public IAsyncResult BeginDatabaseLogon(String dbname, String username, String password, AsyncCallback callback, object asyncState) {
         return BeginInvoke("DatabaseLogon", new object[] { dbname, username, password }, callback, asyncState);
      }
      public long EndDatabaseLogon(IAsyncResult asyncResult) {
         return (long)EndInvoke(asyncResult)[0];
      }

      /// <summary>
      /// Every method in this class that returns an int reads it from an element named result. The
      /// proxy itself does not inspect the number, so any meaning it has is left to the caller.
      /// </summary>
      [SoapRpcMethod("urn:testtrack-interface#DatabaseLogoff", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int DatabaseLogoff(long cookie) {
         // ReportError calls this inside a finally block so the cookie is handed back even when
         // getDefect throws. If this call itself throws there, that exception replaces the one
         // from getDefect, and the outer catch reports only the later one.
         return (int)Invoke("DatabaseLogoff", new object[] { cookie })[0];
      }
      public IAsyncResult BeginDatabaseLogoff(long cookie, AsyncCallback callback, object asyncState) {
         return BeginInvoke("DatabaseLogoff", new object[] { cookie }, callback, asyncState);
      }
      public int EndDatabaseLogoff(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getTableList", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pTableList")]
      public CDatabaseTable[] getTableList(long cookie) {
         // The cookie is the only argument. As with every array result here, a reply with no array
         // reaches the caller as null rather than as an empty array.
         return (CDatabaseTable[])Invoke("getTableList", new object[] { cookie })[0];
      }
      public IAsyncResult BegingetTableList(long cookie, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getTableList", new object[] { cookie }, callback, asyncState);
      }
      public CDatabaseTable[] EndgetTableList(IAsyncResult asyncResult) {
         return (CDatabaseTable[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getDropdownFieldForTable", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pFieldList")]
      public CTableField[] getDropdownFieldForTable(long cookie, String tablename) {
         // Arguments go out as cookie then tablename, the same order as the parameters, and the
         // reply is read from pFieldList.
         return (CTableField[])Invoke("getDropdownFieldForTable", new object[] { cookie, tablename })[0];
      }
      public IAsyncResult BegingetDropdownFieldForTable(long cookie, String tablename, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getDropdownFieldForTable", new object[] { cookie, tablename }, callback, asyncState);
      }
      public CTableField[] EndgetDropdownFieldForTable(IAsyncResult asyncResult) {
         return (CTableField[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getDropdownFieldValuesForTable", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pValueList")]
      public CFieldValue[] getDropdownFieldValuesForTable(long cookie, String tablename, String fieldname) {
         // The table and field are sent as plain strings. The proxy does not check that they
         // exist, so a bad name shows up only as a fault or an unexpected reply from the server.
         return (CFieldValue[])Invoke("getDropdownFieldValuesForTable", new object[] { cookie, tablename, fieldname })[0];
      }
      public IAsyncResult BegingetDropdownFieldValuesForTable(long cookie, String tablename, String fieldname, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getDropdownFieldValuesForTable", new object[] { cookie, tablename, fieldname }, callback, asyncState);
      }
      public CFieldValue[] EndgetDropdownFieldValuesForTable(IAsyncResult asyncResult) {
         return (CFieldValue[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#addDropdownFieldValuesForTable", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int addDropdownFieldValuesForTable(long cookie, String tablename, String fieldname, CFieldValue[] pValueList) {
         // This call takes the same CFieldValue array type that getDropdownFieldValuesForTable
         // returns, so values read with that call can be changed and sent back here with the same
         // table and field names. A null pValueList is placed in the argument array as it is.
         return (int)Invoke("addDropdownFieldValuesForTable", new object[] { cookie, tablename, fieldname, pValueList })[0];
      }
      public IAsyncResult BeginaddDropdownFieldValuesForTable(long cookie, String tablename, String fieldname, CFieldValue[] pValueList, AsyncCallback callback, object asyncState) {
         return BeginInvoke("addDropdownFieldValuesForTable", new object[] { cookie, tablename, fieldname, pValueList }, callback, asyncState);
      }
      public int EndaddDropdownFieldValuesForTable(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getColumnsForTable", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pColumnList")]
      public CTableColumn[] getColumnsForTable(long cookie, String tablename) {
         // The CTableColumn array returned here has the same type as the columnlist argument of
         // getRecordListForTable, so a caller can fetch the columns first and pass all or some of
         // them back.
         return (CTableColumn[])Invoke("getColumnsForTable", new object[] { cookie, tablename })[0];
      }
      public IAsyncResult BegingetColumnsForTable(long cookie, String tablename, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getColumnsForTable", new object[] { cookie, tablename }, callback, asyncState);
      }
      public CTableColumn[] EndgetColumnsForTable(IAsyncResult asyncResult) {
         return (CTableColumn[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getFilterList", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pFilterList")]
      public CFilter[] getFilterList(long cookie) {
         // getRecordListForTable takes the filter by name as a string, not as a CFilter, so the
         // caller picks the name out of one of these entries before passing it on.
         return (CFilter[])Invoke("getFilterList", new object[] { cookie })[0];
      }
      public IAsyncResult BegingetFilterList(long cookie, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getFilterList", new object[] { cookie }, callback, asyncState);
      }
      public CFilter[] EndgetFilterList(IAsyncResult asyncResult) {
         return (CFilter[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getRecordListForTable", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("recordlist")]
      public CRecordListSoap getRecordListForTable(long cookie, String tablename, String filtername, CTableColumn[] columnlist) {
         // Unlike the list calls above, this returns one CRecordListSoap object from the
         // recordlist element rather than an array. Four arguments go out in the order cookie,
         // tablename, filtername, columnlist.
         return (CRecordListSoap)Invoke("getRecordListForTable", new object[] { cookie, tablename, filtername, columnlist })[0];
      }
      public IAsyncResult BegingetRecordListForTable(long cookie, String tablename, String filtername, CTableColumn[] columnlist, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getRecordListForTable", new object[] { cookie, tablename, filtername, columnlist }, callback, asyncState);
      }
      public CRecordListSoap EndgetRecordListForTable(IAsyncResult asyncResult) {
         return (CRecordListSoap)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getTestConfig", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pTestConfig")]
      public CSystem getTestConfig(long cookie, String name) {
         // getTestConfig and editTestConfig have the same signature and both return a CSystem
         // looked up by name, but they send different SOAP actions, so the server receives
         // distinct requests.
         return (CSystem)Invoke("getTestConfig", new object[] { cookie, name })[0];
      }
      public IAsyncResult BegingetTestConfig(long cookie, String name, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getTestConfig", new object[] { cookie, name }, callback, asyncState);
      }
      public CSystem EndgetTestConfig(IAsyncResult asyncResult) {
         return (CSystem)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#addTestConfig", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int addTestConfig(long cookie, CSystem pTestConfig) {
         // addTestConfig and saveTestConfig both send a CSystem and return an int result. A caller
         // can take the CSystem returned by editTestConfig, change it, and pass it to
         // saveTestConfig.
         return (int)Invoke("addTestConfig", new object[] { cookie, pTestConfig })[0];
      }
      public IAsyncResult BeginaddTestConfig(long cookie, CSystem pTestConfig, AsyncCallback callback, object asyncState) {
         return BeginInvoke("addTestConfig", new object[] { cookie, pTestConfig }, callback, asyncState);
      }
      public int EndaddTestConfig(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#editTestConfig", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pTestConfig")]
      public CSystem editTestConfig(long cookie, String name) {
         // The object returned here is the input that saveTestConfig expects, which makes edit
         // followed by save the round trip for changing a configuration.
         return (CSystem)Invoke("editTestConfig", new object[] { cookie, name })[0];
      }
      public IAsyncResult BegineditTestConfig(long cookie, String name, AsyncCallback callback, object asyncState) {
         return BeginInvoke("editTestConfig", new object[] { cookie, name }, callback, asyncState);
      }
      public CSystem EndeditTestConfig(IAsyncResult asyncResult) {
         return (CSystem)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#saveTestConfig", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int saveTestConfig(long cookie, CSystem pTestConfig) {
         return (int)Invoke("saveTestConfig", new object[] { cookie, pTestConfig })[0];
      }
      public IAsyncResult BeginsaveTestConfig(long cookie, CSystem pTestConfig, AsyncCallback callback, object asyncState) {
         return BeginInvoke("saveTestConfig", new object[] { cookie, pTestConfig }, callback, asyncState);
      }
      public int EndsaveTestConfig(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#deleteTestConfig", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int deleteTestConfig(long cookie, String name) {
         // Deletion takes only the name string, not a CSystem, so no object has to be fetched
         // first.
         return (int)Invoke("deleteTestConfig", new object[] { cookie, name })[0];
      }
      public IAsyncResult BegindeleteTestConfig(long cookie, String name, AsyncCallback callback, object asyncState) {
         return BeginInvoke("deleteTestConfig", new object[] { cookie, name }, callback, asyncState);
      }
      public int EnddeleteTestConfig(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#cancelSaveTestConfig", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int cancelSaveTestConfig(long cookie, long recordID) {
         // cancelSaveTestConfig takes a long record id rather than the CSystem, so the caller must
         // have the id at hand. The same shape repeats in cancelSaveDefect, cancelSaveTask,
         // cancelSaveUser and cancelSaveCustomer.
         return (int)Invoke("cancelSaveTestConfig", new object[] { cookie, recordID })[0];
      }
      public IAsyncResult BegincancelSaveTestConfig(long cookie, long recordID, AsyncCallback callback, object asyncState) {
         return BeginInvoke("cancelSaveTestConfig", new object[] { cookie, recordID }, callback, asyncState);
      }
      public int EndcancelSaveTestConfig(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getDefectEventDefinitionList", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("EventDefinitionList")]
      public CDefectEventDefinition[] getDefectEventDefinitionList(long cookie) {
         // The reply is read from EventDefinitionList, a name that does not follow the p prefix
         // used by most other responses. The SoapElement name must match the server's element
         // exactly, so it cannot be made consistent on the client side alone.
         return (CDefectEventDefinition[])Invoke("getDefectEventDefinitionList", new object[] { cookie })[0];
      }
      public IAsyncResult BegingetDefectEventDefinitionList(long cookie, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getDefectEventDefinitionList", new object[] { cookie }, callback, asyncState);
      }
      public CDefectEventDefinition[] EndgetDefectEventDefinitionList(IAsyncResult asyncResult) {
         return (CDefectEventDefinition[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getDefectCustomFieldsDefinitionList", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("customFields")]
      public CField[] getDefectCustomFieldsDefinitionList(long cookie) {
         // The element customFields holds an array of CField, a type that is not registered with
         // SoapInclude on this class.
         return (CField[])Invoke("getDefectCustomFieldsDefinitionList", new object[] { cookie })[0];
      }
      public IAsyncResult BegingetDefectCustomFieldsDefinitionList(long cookie, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getDefectCustomFieldsDefinitionList", new object[] { cookie }, callback, asyncState);
      }
      public CField[] EndgetDefectCustomFieldsDefinitionList(IAsyncResult asyncResult) {
         return (CField[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getDefect", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pDefect")]
      public CDefect getDefect(long cookie, long defectNumber, String summary, bool bDownloadAttachments) {
         // The defect is named by both a number and a summary. ReportError passes 72483, a null
         // summary and false, then prints the szSummary field of the result; if the reply carried
         // no defect, that field access would throw a NullReferenceException, which the general
         // catch there reports.
         return (CDefect)Invoke("getDefect", new object[] { cookie, defectNumber, summary, bDownloadAttachments })[0];
      }
      public IAsyncResult BegingetDefect(long cookie, long defectNumber, String summary, bool bDownloadAttachments, AsyncCallback callback, object asyncState) {
         // The four values before the callback go into the request in the same order as in
         // getDefect. The CDefect comes back only from EndgetDefect.
         return BeginInvoke("getDefect", new object[] { cookie, defectNumber, summary, bDownloadAttachments }, callback, asyncState);
      }
      public CDefect EndgetDefect(IAsyncResult asyncResult) {
         return (CDefect)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#addDefect", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int addDefect(long cookie, CDefect pDefect) {
         // addDefect and saveDefect both send a whole CDefect and return an int, and differ only
         // in the SOAP action sent.
         return (int)Invoke("addDefect", new object[] { cookie, pDefect })[0];
      }
      public IAsyncResult BeginaddDefect(long cookie, CDefect pDefect, AsyncCallback callback, object asyncState) {
         return BeginInvoke("addDefect", new object[] { cookie, pDefect }, callback, asyncState);
      }
      public int EndaddDefect(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#deleteDefect", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int deleteDefect(long cookie, long defectNumber, String summary) {
         // Deletion names the defect the same way getDefect does, by number and summary, but
         // without the attachment flag.
         return (int)Invoke("deleteDefect", new object[] { cookie, defectNumber, summary })[0];
      }
      public IAsyncResult BegindeleteDefect(long cookie, long defectNumber, String summary, AsyncCallback callback, object asyncState) {
         return BeginInvoke("deleteDefect", new object[] { cookie, defectNumber, summary }, callback, asyncState);
      }
      public int EnddeleteDefect(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#editDefect", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pDefect")]
      public CDefect editDefect(long cookie, long defectNumber, String summary, bool bDownloadAttachments) {
         // editDefect has exactly the same arguments and return type as getDefect; only the SOAP
         // action differs. Its CDefect result is the type saveDefect takes.
         return (CDefect)Invoke("editDefect", new object[] { cookie, defectNumber, summary, bDownloadAttachments })[0];
      }
      public IAsyncResult BegineditDefect(long cookie, long defectNumber, String summary, bool bDownloadAttachments, AsyncCallback callback, object asyncState) {
         return BeginInvoke("editDefect", new object[] { cookie, defectNumber, summary, bDownloadAttachments }, callback, asyncState);
      }
      public CDefect EndeditDefect(IAsyncResult asyncResult) {
         return (CDefect)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#saveDefect", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int saveDefect(long cookie, CDefect pDefect) {
         return (int)Invoke("saveDefect", new object[] { cookie, pDefect })[0];
      }
      public IAsyncResult BeginsaveDefect(long cookie, CDefect pDefect, AsyncCallback callback, object asyncState) {
         return BeginInvoke("saveDefect", new object[] { cookie, pDefect }, callback, asyncState);
      }
      public int EndsaveDefect(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#cancelSaveDefect", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int cancelSaveDefect(long cookie, long recordID) {
         // The record id is a long, the same type as the defect number, but it goes into the
         // request under the recordID parameter name.
         return (int)Invoke("cancelSaveDefect", new object[] { cookie, recordID })[0];
      }
      public IAsyncResult BegincancelSaveDefect(long cookie, long recordID, AsyncCallback callback, object asyncState) {
         return BeginInvoke("cancelSaveDefect", new object[] { cookie, recordID }, callback, asyncState);
      }
      public int EndcancelSaveDefect(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getDefectAttachment", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pAttachment")]
      public CFileAttachment getDefectAttachment(long cookie, String pszArchiveName) {
         // Attachments are fetched one at a time by an archive name string. The proxy does not
         // check that the name exists, so a bad one shows up only as a fault or an unexpected
         // reply.
         return (CFileAttachment)Invoke("getDefectAttachment", new object[] { cookie, pszArchiveName })[0];
      }
      public IAsyncResult BegingetDefectAttachment(long cookie, String pszArchiveName, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getDefectAttachment", new object[] { cookie, pszArchiveName }, callback, asyncState);
      }
      public CFileAttachment EndgetDefectAttachment(IAsyncResult asyncResult) {
         return (CFileAttachment)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getTask", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pTask")]
      public CTask getTask(long cookie, String summary) {
         // Tasks are looked up by summary alone, with no number as for defects. getTask, editTask
         // and deleteTask all take the same two values.
         return (CTask)Invoke("getTask", new object[] { cookie, summary })[0];
      }
      public IAsyncResult BegingetTask(long cookie, String summary, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getTask", new object[] { cookie, summary }, callback, asyncState);
      }
      public CTask EndgetTask(IAsyncResult asyncResult) {
         return (CTask)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#addTask", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int addTask(long cookie, CTask pTask) {
         // addTask and saveTask both send a whole CTask, so a task from editTask can be changed
         // and passed to saveTask.
         return (int)Invoke("addTask", new object[] { cookie, pTask })[0];
      }
      public IAsyncResult BeginaddTask(long cookie, CTask pTask, AsyncCallback callback, object asyncState) {
         return BeginInvoke("addTask", new object[] { cookie, pTask }, callback, asyncState);
      }
      public int EndaddTask(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#deleteTask", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int deleteTask(long cookie, String summary) {
         // Only the summary string identifies the task to delete.
         return (int)Invoke("deleteTask", new object[] { cookie, summary })[0];
      }
      public IAsyncResult BegindeleteTask(long cookie, String summary, AsyncCallback callback, object asyncState) {
         return BeginInvoke("deleteTask", new object[] { cookie, summary }, callback, asyncState);
      }
      public int EnddeleteTask(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#editTask", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pTask")]
      public CTask editTask(long cookie, String summary) {
         return (CTask)Invoke("editTask", new object[] { cookie, summary })[0];
      }
      public IAsyncResult BegineditTask(long cookie, String summary, AsyncCallback callback, object asyncState) {
         return BeginInvoke("editTask", new object[] { cookie, summary }, callback, asyncState);
      }
      public CTask EndeditTask(IAsyncResult asyncResult) {
         return (CTask)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#saveTask", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int saveTask(long cookie, CTask pTask) {
         // This returns the int from result, like every other save call in this class.
         return (int)Invoke("saveTask", new object[] { cookie, pTask })[0];
      }
      public IAsyncResult BeginsaveTask(long cookie, CTask pTask, AsyncCallback callback, object asyncState) {
         return BeginInvoke("saveTask", new object[] { cookie, pTask }, callback, asyncState);
      }
      public int EndsaveTask(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#cancelSaveTask", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int cancelSaveTask(long cookie, long recordID) {
         return (int)Invoke("cancelSaveTask", new object[] { cookie, recordID })[0];
      }
      public IAsyncResult BegincancelSaveTask(long cookie, long recordID, AsyncCallback callback, object asyncState) {
         return BeginInvoke("cancelSaveTask", new object[] { cookie, recordID }, callback, asyncState);
      }
      public int EndcancelSaveTask(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getGlobalUserList", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("GlobalUserList")]
      public CGlobalUser[] getGlobalUserList(long cookie) {
         // Only the cookie is sent, and the result is an array of CGlobalUser.
         return (CGlobalUser[])Invoke("getGlobalUserList", new object[] { cookie })[0];
      }
      public IAsyncResult BegingetGlobalUserList(long cookie, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getGlobalUserList", new object[] { cookie }, callback, asyncState);
      }
      public CGlobalUser[] EndgetGlobalUserList(IAsyncResult asyncResult) {
         return (CGlobalUser[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getGlobalCustomerList", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("GlobalCustomerList")]
      public CGlobalUser[] getGlobalCustomerList(long cookie) {
         // Customers come back as the same CGlobalUser type as users, so code that handles one
         // list can handle the other. The element name GlobalCustomerList tells the two replies
         // apart.
         return (CGlobalUser[])Invoke("getGlobalCustomerList", new object[] { cookie })[0];
      }
      public IAsyncResult BegingetGlobalCustomerList(long cookie, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getGlobalCustomerList", new object[] { cookie }, callback, asyncState);
      }
      public CGlobalUser[] EndgetGlobalCustomerList(IAsyncResult asyncResult) {
         return (CGlobalUser[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getUserLicenseList", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("UserLicenseList")]
      public CUserLicense[] getUserLicenseList(long cookie) {
         // CUserLicense is one of the types registered with SoapInclude on this class.
         return (CUserLicense[])Invoke("getUserLicenseList", new object[] { cookie })[0];
      }
      public IAsyncResult BegingetUserLicenseList(long cookie, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getUserLicenseList", new object[] { cookie }, callback, asyncState);
      }
      public CUserLicense[] EndgetUserLicenseList(IAsyncResult asyncResult) {
         return (CUserLicense[])EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getUser", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pUser")]
      public CUser getUser(long cookie, String firstName, String lastName) {
         // Users are identified by first and last name as two separate strings, sent in that order
         // after the cookie. getUser, editUser and deleteUser take the same three values.
         return (CUser)Invoke("getUser", new object[] { cookie, firstName, lastName })[0];
      }
      public IAsyncResult BegingetUser(long cookie, String firstName, String lastName, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getUser", new object[] { cookie, firstName, lastName }, callback, asyncState);
      }
      public CUser EndgetUser(IAsyncResult asyncResult) {
         return (CUser)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#addUser", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int addUser(long cookie, CUser pUser) {
         // addUser takes only the CUser, with no separate names, unlike saveUser below.
         return (int)Invoke("addUser", new object[] { cookie, pUser })[0];
      }
      public IAsyncResult BeginaddUser(long cookie, CUser pUser, AsyncCallback callback, object asyncState) {
         return BeginInvoke("addUser", new object[] { cookie, pUser }, callback, asyncState);
      }
      public int EndaddUser(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#editUser", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pUser")]
      public CUser editUser(long cookie, String firstName, String lastName) {
         // The CUser returned by this call is the object saveUser takes as pUser.
         return (CUser)Invoke("editUser", new object[] { cookie, firstName, lastName })[0];
      }
      public IAsyncResult BegineditUser(long cookie, String firstName, String lastName, AsyncCallback callback, object asyncState) {
         return BeginInvoke("editUser", new object[] { cookie, firstName, lastName }, callback, asyncState);
      }
      public CUser EndeditUser(IAsyncResult asyncResult) {
         return (CUser)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#saveUser", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int saveUser(long cookie, String firstName, String lastName, CUser pUser) {
         // saveUser sends the first and last names as well as the CUser, so the user being saved
         // is named apart from the object's own contents. All four values go out in the order
         // cookie, firstName, lastName, pUser.
         return (int)Invoke("saveUser", new object[] { cookie, firstName, lastName, pUser })[0];
      }
      public IAsyncResult BeginsaveUser(long cookie, String firstName, String lastName, CUser pUser, AsyncCallback callback, object asyncState) {
         return BeginInvoke("saveUser", new object[] { cookie, firstName, lastName, pUser }, callback, asyncState);
      }
      public int EndsaveUser(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#deleteUser", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int deleteUser(long cookie, String firstName, String lastName) {
         // Deletion needs only the two name strings.
         return (int)Invoke("deleteUser", new object[] { cookie, firstName, lastName })[0];
      }
      public IAsyncResult BegindeleteUser(long cookie, String firstName, String lastName, AsyncCallback callback, object asyncState) {
         return BeginInvoke("deleteUser", new object[] { cookie, firstName, lastName }, callback, asyncState);
      }
      public int EnddeleteUser(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#cancelSaveUser", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int cancelSaveUser(long cookie, long recordID) {
         return (int)Invoke("cancelSaveUser", new object[] { cookie, recordID })[0];
      }
      public IAsyncResult BegincancelSaveUser(long cookie, long recordID, AsyncCallback callback, object asyncState) {
         return BeginInvoke("cancelSaveUser", new object[] { cookie, recordID }, callback, asyncState);
      }
      public int EndcancelSaveUser(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int promoteUser(long cookie, String localUser, String globalUser, String loginname) {
         // Three strings follow the cookie, in the order localUser, globalUser, loginname. The
         // array must keep that order because values are matched to parameters by position.
         return (int)Invoke("promoteUser", new object[] { cookie, localUser, globalUser, loginname })[0];
      }
      public IAsyncResult BeginpromoteUser(long cookie, String localUser, String globalUser, String loginname, AsyncCallback callback, object asyncState) {
         return BeginInvoke("promoteUser", new object[] { cookie, localUser, globalUser, loginname }, callback, asyncState);
      }
      public int EndpromoteUser(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int addGlobalUser(long cookie, CGlobalUser pUser) {
         // This call takes a CGlobalUser, the type that getGlobalUserList returns, and not the
         // CUser used by addUser.
         return (int)Invoke("addGlobalUser", new object[] { cookie, pUser })[0];
      }
      public IAsyncResult BeginaddGlobalUser(long cookie, CGlobalUser pUser, AsyncCallback callback, object asyncState) {
         return BeginInvoke("addGlobalUser", new object[] { cookie, pUser }, callback, asyncState);
      }
      public int EndaddGlobalUser(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#getCustomer", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pCustomer")]
      public CUser getCustomer(long cookie, String firstName, String lastName) {
         // Customers use the same CUser type as users, and this call takes the same arguments as
         // getUser, so the customer methods mirror the user methods one for one.
         return (CUser)Invoke("getCustomer", new object[] { cookie, firstName, lastName })[0];
      }
      public IAsyncResult BegingetCustomer(long cookie, String firstName, String lastName, AsyncCallback callback, object asyncState) {
         return BeginInvoke("getCustomer", new object[] { cookie, firstName, lastName }, callback, asyncState);
      }
      public CUser EndgetCustomer(IAsyncResult asyncResult) {
         return (CUser)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#addCustomer", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int addCustomer(long cookie, CUser pCustomer) {
         // addCustomer takes only the CUser, like addUser.
         return (int)Invoke("addCustomer", new object[] { cookie, pCustomer })[0];
      }
      public IAsyncResult BeginaddCustomer(long cookie, CUser pCustomer, AsyncCallback callback, object asyncState) {
         return BeginInvoke("addCustomer", new object[] { cookie, pCustomer }, callback, asyncState);
      }
      public int EndaddCustomer(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#editCustomer", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("pCustomer")]
      public CUser editCustomer(long cookie, String firstName, String lastName) {
         // The CUser returned here is the object saveCustomer takes as pCustomer.
         return (CUser)Invoke("editCustomer", new object[] { cookie, firstName, lastName })[0];
      }
      public IAsyncResult BegineditCustomer(long cookie, String firstName, String lastName, AsyncCallback callback, object asyncState) {
         return BeginInvoke("editCustomer", new object[] { cookie, firstName, lastName }, callback, asyncState);
      }
      public CUser EndeditCustomer(IAsyncResult asyncResult) {
         return (CUser)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#saveCustomer", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int saveCustomer(long cookie, String firstName, String lastName, CUser pCustomer) {
         // Like saveUser, saveCustomer sends the two names alongside the CUser, in the order
         // cookie, firstName, lastName, pCustomer.
         return (int)Invoke("saveCustomer", new object[] { cookie, firstName, lastName, pCustomer })[0];
      }
      public IAsyncResult BeginsaveCustomer(long cookie, String firstName, String lastName, CUser pCustomer, AsyncCallback callback, object asyncState) {
         return BeginInvoke("saveCustomer", new object[] { cookie, firstName, lastName, pCustomer }, callback, asyncState);
      }
      public int EndsaveCustomer(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#deleteCustomer", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int deleteCustomer(long cookie, String firstName, String lastName) {
         // Only the two name strings identify the customer to delete.
         return (int)Invoke("deleteCustomer", new object[] { cookie, firstName, lastName })[0];
      }
      public IAsyncResult BegindeleteCustomer(long cookie, String firstName, String lastName, AsyncCallback callback, object asyncState) {
         return BeginInvoke("deleteCustomer", new object[] { cookie, firstName, lastName }, callback, asyncState);
      }
      public int EnddeleteCustomer(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("urn:testtrack-interface#cancelSaveCustomer", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int cancelSaveCustomer(long cookie, long recordID) {
         return (int)Invoke("cancelSaveCustomer", new object[] { cookie, recordID })[0];
      }
      public IAsyncResult BegincancelSaveCustomer(long cookie, long recordID, AsyncCallback callback, object asyncState) {
         return BeginInvoke("cancelSaveCustomer", new object[] { cookie, recordID }, callback, asyncState);
      }
      public int EndcancelSaveCustomer(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int promoteCustomer(long cookie, String localCustomer, String globalUser, String loginname) {
         // The arguments follow the same order as promoteUser, with localCustomer in place of
         // localUser.
         return (int)Invoke("promoteCustomer", new object[] { cookie, localCustomer, globalUser, loginname })[0];
      }
      public IAsyncResult BeginpromoteCustomer(long cookie, String localCustomer, String globalUser, String loginname, AsyncCallback callback, object asyncState) {
         return BeginInvoke("promoteCustomer", new object[] { cookie, localCustomer, globalUser, loginname }, callback, asyncState);
      }
      public int EndpromoteCustomer(IAsyncResult asyncResult) {
         return (int)EndInvoke(asyncResult)[0];
      }

      [SoapRpcMethod("", RequestNamespace = Ns, ResponseNamespace = Ns)]
      [return: SoapElement("result")]
      public int addGlobalCustomer(long cookie, CGlobalUser pUser) {
         // This takes a CGlobalUser, the same type that getGlobalCustomerList returns.
         return (int)Invoke("addGlobalCustomer", new object[] { cookie, pUser })[0];
      }
      public IAsyncResult BeginaddGlobalCustomer(long cookie, CGlobalUser pUser, AsyncCallback callback, object asyncState) {
         return BeginInvoke("addGlobalCustomer", new object[] { cookie, pUser }, callback, asyncState);
      }
      public int EndaddGlobalCustomer(IAsyncResult asyncResult) {
         // Like every End method here, this must receive the IAsyncResult from its matching Begin
         // call. Unboxing the result throws if the reply held no int.
         return (int)EndInvoke(asyncResult)[0];
      }
   }
}

// Stand-in for the defect-tracking server's data and rules; not the real product. Everything
// lives in memory, seeded from ttseed.xml; each public method is the SOAP operation of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ttsoap;

namespace ttserver {
   public class Account { public String name, loginName, password; }
   public class Filter { public String name, column, value; }
   public class Dropdown { public String table, field; public String[] values; }

   public class Database {
      public String name;
      public CSystem[] testConfigs;
      public CDefect[] defects;
      public CTask[] tasks;
      public CUser[] users, customers;
      public Filter[] filters;
      public Dropdown[] dropdowns;
      public String[] events, licenses;
      public CField[] customFields;
      [XmlIgnore] public Dictionary<String, List<CItemWithDBRecordId>> tables;
      [XmlIgnore] public HashSet<long> editing = new HashSet<long>();
   }

   public class Seed {
      public Account[] accounts, customerAccounts;
      public Database[] databases;
   }

   public class Store {
      readonly Seed seed;
      readonly Dictionary<long, Database> sessions = new Dictionary<long, Database>();
      readonly Random random = new Random();
      long lastId;

      public Store(String seedFile) {
         using (var f = File.OpenRead(seedFile))
            seed = (Seed)new XmlSerializer(typeof(Seed), new[] { typeof(CIntegerField), typeof(CStringField) }).Deserialize(f);
         foreach (Database db in seed.databases) {
            db.tables = new Dictionary<String, List<CItemWithDBRecordId>> {
               { "Defect", Rows(db.defects) }, { "Task", Rows(db.tasks) }, { "User", Rows(db.users) },
               { "Customer", Rows(db.customers) }, { "TestConfig", Rows(db.testConfigs) } };
            lastId = Math.Max(lastId, db.tables.Values.SelectMany(t => t).Select(r => r.recordid).DefaultIfEmpty().Max());
         }
      }

      static List<CItemWithDBRecordId> Rows(IEnumerable<CItemWithDBRecordId> seeded) {
         return new List<CItemWithDBRecordId>(seeded ?? new CItemWithDBRecordId[0]);
      }

      static T Found<T>(T item, String what) where T : class {
         if (item == null) throw new Exception(what + " not found");
         return item;
      }

      Database Db(long cookie) {
         Database db;
         if (!sessions.TryGetValue(cookie, out db)) throw new Exception("Invalid session cookie " + cookie);
         return db;
      }

      List<CItemWithDBRecordId> Table(long cookie, String table) {
         List<CItemWithDBRecordId> rows;
         if (!Db(cookie).tables.TryGetValue(table ?? "", out rows)) throw new Exception("Table " + table + " not found");
         return rows;
      }

      T Find<T>(long cookie, String table, Func<T, bool> match, String what) where T : CItemWithDBRecordId {
         return Found(Table(cookie, table).OfType<T>().FirstOrDefault(match), what);
      }

      int Add(long cookie, String table, CItemWithDBRecordId record) {
         record.recordid = ++lastId;
         Table(cookie, table).Add(record);
         return (int)record.recordid;
      }

      T Edit<T>(long cookie, String table, Func<T, bool> match, String what) where T : CItemWithDBRecordId {
         T record = Find(cookie, table, match, what);
         Db(cookie).editing.Add(record.recordid);
         return record;
      }

      /// <summary>Stores the edited record in place of the one with its record id.</summary>
      int Save(long cookie, String table, CItemWithDBRecordId record) {
         CancelSave(cookie, record.recordid);
         List<CItemWithDBRecordId> rows = Table(cookie, table);
         rows[rows.FindIndex(r => r.recordid == record.recordid)] = record;
         return 0;
      }

      int CancelSave(long cookie, long recordID) {
         if (!Db(cookie).editing.Remove(recordID)) throw new Exception("Record " + recordID + " is not being edited");
         return 0;
      }

      int Delete<T>(long cookie, String table, Func<T, bool> match, String what) where T : CItemWithDBRecordId {
         Table(cookie, table).Remove(Find(cookie, table, match, what));
         return 0;
      }

      static Func<CUser, bool> Named(String firstName, String lastName) {
         return u => u.firstName == firstName && u.lastName == lastName;
      }

      // databases and sessions
      public CDatabase[] getDatabaseList() {
         return seed.databases.Select(d => new CDatabase { name = d.name }).ToArray();
      }
      public long DatabaseLogon(String dbname, String username, String password) {
         Database db = Found(seed.databases.FirstOrDefault(d => d.name == dbname), "Database " + dbname);
         if (!seed.accounts.Any(a => a.loginName == username && a.password == password)) throw new Exception("Invalid user name or password");
         long cookie = random.Next(1, int.MaxValue);
         sessions[cookie] = db;
         return cookie;
      }
      public int DatabaseLogoff(long cookie) {
         Db(cookie);
         sessions.Remove(cookie);
         return 0;
      }

      // tables, columns, filters, record lists
      public CDatabaseTable[] getTableList(long cookie) {
         return Db(cookie).tables.Keys.Select(t => new CDatabaseTable { name = t }).ToArray();
      }
      public CTableColumn[] getColumnsForTable(long cookie, String tablename) {
         Table(cookie, tablename);
         Type type = tablename == "Defect" ? typeof(CDefect) : tablename == "Task" ? typeof(CTask) : tablename == "TestConfig" ? typeof(CSystem) : typeof(CUser);
         return type.GetFields().Where(f => !f.FieldType.IsArray).Select(f => new CTableColumn { name = f.Name }).ToArray();
      }
      public CFilter[] getFilterList(long cookie) {
         return (Db(cookie).filters ?? new Filter[0]).Select(f => new CFilter { name = f.name }).ToArray();
      }
      /// <summary>The rows of the table's records that pass the named filter (all for none), in the columns asked for.</summary>
      public CRecordListSoap getRecordListForTable(long cookie, String tablename, String filtername, CTableColumn[] columnlist) {
         Filter filter = String.IsNullOrEmpty(filtername) ? null
            : Found((Db(cookie).filters ?? new Filter[0]).FirstOrDefault(f => f.name == filtername), "Filter " + filtername);
         var rows = Table(cookie, tablename).Where(r => filter == null || Cell(r, filter.column) == filter.value);
         return new CRecordListSoap { columnlist = columnlist, records = rows.Select(r =>
            new CRecordRowSoap { row = columnlist.Select(c => new CRecordData { value = Cell(r, c.name) }).ToArray() }).ToArray() };
      }
      static String Cell(object record, String column) {
         return Convert.ToString(Found(record.GetType().GetField(column), "Column " + column).GetValue(record));
      }

      // dropdown fields
      Dropdown FindDropdown(long cookie, String tablename, String fieldname) {
         Table(cookie, tablename);
         return Found((Db(cookie).dropdowns ?? new Dropdown[0]).FirstOrDefault(d => d.table == tablename && d.field == fieldname), "Field " + fieldname);
      }
      public CTableField[] getDropdownFieldForTable(long cookie, String tablename) {
         Table(cookie, tablename);
         return (Db(cookie).dropdowns ?? new Dropdown[0]).Where(d => d.table == tablename).Select(d => new CTableField { name = d.field }).ToArray();
      }
      public CFieldValue[] getDropdownFieldValuesForTable(long cookie, String tablename, String fieldname) {
         return FindDropdown(cookie, tablename, fieldname).values.Select(v => new CFieldValue { value = v }).ToArray();
      }
      public int addDropdownFieldValuesForTable(long cookie, String tablename, String fieldname, CFieldValue[] pValueList) {
         Dropdown d = FindDropdown(cookie, tablename, fieldname);
         d.values = d.values.Concat(pValueList.Select(v => v.value)).ToArray();
         return 0;
      }

      // test configurations
      public CSystem getTestConfig(long cookie, String name) { return Find<CSystem>(cookie, "TestConfig", c => c.name == name, "Test configuration " + name); }
      public int addTestConfig(long cookie, CSystem pTestConfig) { return Add(cookie, "TestConfig", pTestConfig); }
      public CSystem editTestConfig(long cookie, String name) { return Edit<CSystem>(cookie, "TestConfig", c => c.name == name, "Test configuration " + name); }
      public int saveTestConfig(long cookie, CSystem pTestConfig) { return Save(cookie, "TestConfig", pTestConfig); }
      public int deleteTestConfig(long cookie, String name) { return Delete<CSystem>(cookie, "TestConfig", c => c.name == name, "Test configuration " + name); }
      public int cancelSaveTestConfig(long cookie, long recordID) { return CancelSave(cookie, recordID); }

      // definitions
      public CDefectEventDefinition[] getDefectEventDefinitionList(long cookie) {
         return (Db(cookie).events ?? new String[0]).Select(e => new CDefectEventDefinition { name = e }).ToArray();
      }
      public CField[] getDefectCustomFieldsDefinitionList(long cookie) {
         return Db(cookie).customFields ?? new CField[0];
      }

      // defects, by number or summary; attachment content only when asked for
      Func<CDefect, bool> DefectMatch(long defectNumber, String summary) {
         return d => d.defectNumber == defectNumber || (summary != null && d.szSummary == summary);
      }
      public CDefect getDefect(long cookie, long defectNumber, String summary, bool bDownloadAttachments) {
         CDefect d = Find(cookie, "Defect", DefectMatch(defectNumber, summary), "Defect " + defectNumber);
         return new CDefect { recordid = d.recordid, defectNumber = d.defectNumber, szSummary = d.szSummary, attachments = d.attachments == null ? null
            : d.attachments.Select(a => new CFileAttachment { archiveName = a.archiveName, content = bDownloadAttachments ? a.content : null }).ToArray() };
      }
      public int addDefect(long cookie, CDefect pDefect) {
         if (pDefect.defectNumber == 0)
            pDefect.defectNumber = Table(cookie, "Defect").OfType<CDefect>().Select(d => d.defectNumber).DefaultIfEmpty().Max() + 1;
         return Add(cookie, "Defect", pDefect);
      }
      public CDefect editDefect(long cookie, long defectNumber, String summary, bool bDownloadAttachments) {
         CDefect d = getDefect(cookie, defectNumber, summary, bDownloadAttachments);
         Db(cookie).editing.Add(d.recordid);
         return d;
      }
      public int saveDefect(long cookie, CDefect pDefect) { return Save(cookie, "Defect", pDefect); }
      public int deleteDefect(long cookie, long defectNumber, String summary) { return Delete(cookie, "Defect", DefectMatch(defectNumber, summary), "Defect " + defectNumber); }
      public int cancelSaveDefect(long cookie, long recordID) { return CancelSave(cookie, recordID); }
      public CFileAttachment getDefectAttachment(long cookie, String pszArchiveName) {
         return Found(Table(cookie, "Defect").OfType<CDefect>().Where(d => d.attachments != null).SelectMany(d => d.attachments)
            .FirstOrDefault(a => a.archiveName == pszArchiveName), "Attachment " + pszArchiveName);
      }

      // tasks, by summary
      public CTask getTask(long cookie, String summary) { return Find<CTask>(cookie, "Task", t => t.summary == summary, "Task " + summary); }
      public int addTask(long cookie, CTask pTask) { return Add(cookie, "Task", pTask); }
      public CTask editTask(long cookie, String summary) { return Edit<CTask>(cookie, "Task", t => t.summary == summary, "Task " + summary); }
      public int saveTask(long cookie, CTask pTask) { return Save(cookie, "Task", pTask); }
      public int deleteTask(long cookie, String summary) { return Delete<CTask>(cookie, "Task", t => t.summary == summary, "Task " + summary); }
      public int cancelSaveTask(long cookie, long recordID) { return CancelSave(cookie, recordID); }

      // users and customers, by first and last name, and their global accounts
      int SavePerson(long cookie, String table, String firstName, String lastName, CUser person) {
         person.recordid = Find(cookie, table, Named(firstName, lastName), firstName + " " + lastName).recordid;
         return Save(cookie, table, person);
      }
      CGlobalUser[] Globals(long cookie, Account[] accounts) {
         Db(cookie);
         return accounts.Select(a => new CGlobalUser { name = a.name, loginName = a.loginName }).ToArray();
      }
      Account[] AddGlobal(long cookie, Account[] accounts, CGlobalUser user) {
         Db(cookie);
         if (accounts.Any(a => a.loginName == user.loginName)) throw new Exception("Login name " + user.loginName + " is taken");
         return accounts.Concat(new[] { new Account { name = user.name, loginName = user.loginName } }).ToArray();
      }
      /// <summary>Makes a global account named globalUser, with loginname, for the local "First Last".</summary>
      Account[] Promote(long cookie, String table, Account[] accounts, String local, String globalUser, String loginname) {
         Found(Table(cookie, table).OfType<CUser>().FirstOrDefault(u => u.firstName + " " + u.lastName == local), local);
         return AddGlobal(cookie, accounts, new CGlobalUser { name = globalUser, loginName = loginname });
      }

      public CUser getUser(long cookie, String firstName, String lastName) { return Find(cookie, "User", Named(firstName, lastName), firstName + " " + lastName); }
      public int addUser(long cookie, CUser pUser) { return Add(cookie, "User", pUser); }
      public CUser editUser(long cookie, String firstName, String lastName) { return Edit(cookie, "User", Named(firstName, lastName), firstName + " " + lastName); }
      public int saveUser(long cookie, String firstName, String lastName, CUser pUser) { return SavePerson(cookie, "User", firstName, lastName, pUser); }
      public int deleteUser(long cookie, String firstName, String lastName) { return Delete(cookie, "User", Named(firstName, lastName), firstName + " " + lastName); }
      public int cancelSaveUser(long cookie, long recordID) { return CancelSave(cookie, recordID); }
      public CGlobalUser[] getGlobalUserList(long cookie) { return Globals(cookie, seed.accounts); }
      public int addGlobalUser(long cookie, CGlobalUser pUser) { seed.accounts = AddGlobal(cookie, seed.accounts, pUser); return 0; }
      public int promoteUser(long cookie, String localUser, String globalUser, String loginname) {
         seed.accounts = Promote(cookie, "User", seed.accounts, localUser, globalUser, loginname);
         return 0;
      }
      public CUserLicense[] getUserLicenseList(long cookie) {
         return (Db(cookie).licenses ?? new String[0]).Select(l => new CUserLicense { name = l }).ToArray();
      }

      public CUser getCustomer(long cookie, String firstName, String lastName) { return Find(cookie, "Customer", Named(firstName, lastName), firstName + " " + lastName); }
      public int addCustomer(long cookie, CUser pCustomer) { return Add(cookie, "Customer", pCustomer); }
      public CUser editCustomer(long cookie, String firstName, String lastName) { return Edit(cookie, "Customer", Named(firstName, lastName), firstName + " " + lastName); }
      public int saveCustomer(long cookie, String firstName, String lastName, CUser pCustomer) { return SavePerson(cookie, "Customer", firstName, lastName, pCustomer); }
      public int deleteCustomer(long cookie, String firstName, String lastName) { return Delete(cookie, "Customer", Named(firstName, lastName), firstName + " " + lastName); }
      public int cancelSaveCustomer(long cookie, long recordID) { return CancelSave(cookie, recordID); }
      public CGlobalUser[] getGlobalCustomerList(long cookie) { return Globals(cookie, seed.customerAccounts); }
      public int addGlobalCustomer(long cookie, CGlobalUser pUser) { seed.customerAccounts = AddGlobal(cookie, seed.customerAccounts, pUser); return 0; }
      public int promoteCustomer(long cookie, String localCustomer, String globalUser, String loginname) {
         seed.customerAccounts = Promote(cookie, "Customer", seed.customerAccounts, localCustomer, globalUser, loginname);
         return 0;
      }
   }
}

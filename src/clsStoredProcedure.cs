/*
 * Runs a stored procedure by building an EXEC text from a name and a list of literal parameters,
 * fills a DataSet with its result sets, and can render such a DataSet as attribute-style XML.
 * Callers set the name through exec, exec2 or nombre, then append values to parametros in the
 * procedure's argument order, then execute. The sql property joins name and parameters at call
 * time. reset restores the placeholder name and empties the parameters so the instance can be
 * reused on the same connection.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Globalization;

using Microsoft.Data.SqlClient;

public class clsStoredProcedure : IDisposable
{
	string _nombre;
	SqlConnection _cnn=null;
	/// <summary>
	/// Holds the parameter literals in call order; Dispose sets it to null.
	/// </summary>
	clsStoredProcedure.clsParams _parametros= new clsStoredProcedure.clsParams();
	 

    public clsStoredProcedure(SqlConnection  conexion)
	{
		_cnn=conexion;
		// Starting from reset gives the placeholder name and an empty parameter list.
		reset();
	}

	public  clsParams parametros
	{
		get{return _parametros;}
		 
	}
	
	public string nombre
	{
		get{return _nombre;}
		set{ _nombre=value;}
	}

	public DataSet exec(string nombre)
	{
		try
		{
			_nombre= nombre;
			return Execute();
		}
		catch(Exception ex)
		{throw ex;}
	}

	public DataSet Execute()
	{
		
		DataSet lods = new DataSet();
		try
		{
			// The procedure name becomes the DataSet name, which DataSetToXml uses as the root
			// element.
			lods.DataSetName= _nombre;
			get_data(lods);
			return lods;
		}
		catch(Exception ex)
		{		throw ex;}

	}

	public void reset()
	{
		// Placeholder name kept until a real name is set.
		_nombre="*<>*";
		
		_parametros.Clear();
		 
	}

    public string sql
	{
		get
		{
			// Example: name sp with parameters 'a' and 5 gives "EXEC sp 'a', 5;" followed by a
			// newline and a carriage return; with no parameters it gives "EXEC sp;".
			return string.Format("EXEC {0:s}{1:s};\n\r",_nombre,set_Parametros() );
		}
		 
	}

	void get_data(DataSet ods)
	{
         
		
		try
		{
			SqlCommand comando = new SqlCommand(sql,_cnn);
            comando.CommandType = CommandType.Text;
			// Zero lifts the time limit, so long procedures are not cut off; exec2 keeps the
			// adapter's default timeout.
			comando.CommandTimeout=0;
			SqlDataAdapter adaptador= new SqlDataAdapter();
			adaptador.SelectCommand = comando;
            // Each result set becomes a separate table in the DataSet.
            adaptador.Fill(ods);
            adaptador.Dispose();
			comando.Dispose();
			

		}
		catch(Exception ex)
		{
			throw ex;
		}
	}
	public DataSet exec2(string nombre)
	{
		_nombre=nombre;
		
		DataSet lods = new DataSet();
		
		lods.DataSetName= _nombre;
       
		
			
		// Same as get_data, except the adapter builds the command from the text itself.
		SqlDataAdapter adaptador= new SqlDataAdapter(sql,_cnn);
		adaptador.Fill(lods);
        adaptador.Dispose();
			
		return lods;

	}

	string  set_Parametros()
	{
		StringBuilder sb= new StringBuilder();
		if( _parametros.Count>0)
		{

			foreach(string obj in _parametros)
				sb.AppendFormat(", {0:S}",obj);
			// Each value is prefixed with ", "; Substring(1) drops only the first comma, so the
			// leading space separates the name from the first value.
			return sb.ToString().Substring(1);
		}
		else
			return "";

	}
	public static string DataSetToXml(DataSet ods)
	{
		StringBuilder sb= new StringBuilder(5000);
		sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
		// The root element carries the table count in t.
		sb.AppendFormat("<{0:s} t=\"{1:d}\">",ods.DataSetName,ods.Tables.Count );
		
		foreach(DataTable dt in ods.Tables)
		{
			int columnas = dt.Columns.Count;
			sb.AppendFormat("<{0:s} r=\"{1:d}\"", dt.TableName,dt.Rows.Count );
			sb.Append(">");
			int i=0;
			foreach(DataRow dr in dt.Rows)
			{

				// Rows are named r1, r2 and so on, counted from one in each table; each column
				// becomes an attribute.
				sb.AppendFormat("<r{0:d}", ++i);
				for(int j=0; j< columnas;j++)
				{
					string val = dr[j].ToString();
					// The ampersand is escaped first so the entities made by the later
					// replacements are not escaped again.
					val = val.Replace("&","&amp;");
					val = val.Replace("\"","&quot;");
					val = val.Replace("<","&lt;"); 
					val = val.Replace(">","&gt;");
					sb.AppendFormat(" {0:s}=\"{1:s}\"",dt.Columns[j].ColumnName, val);
				}
				sb.AppendFormat("/>"); 
			}
			sb.AppendFormat("</{0:s}>",dt.TableName );


		}

		sb.AppendFormat("</{0:s}>",ods.DataSetName);

		return sb.ToString();

	}
	/// <summary>
	/// Works like DataSetToXml but emits only the first row of the first table; an empty table
	/// gives r="0" and no table gives t="0".
	/// </summary>
	public static string dsaxmlTOP1(DataSet ods)
	{
		StringBuilder sb= new StringBuilder(5000);
		sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
		if(ods.Tables.Count > 0 )
		{
			sb.AppendFormat("<{0:s} t=\"1\">",ods.DataSetName );
			DataTable dt = ods.Tables[0];
			if (dt.Rows.Count >0)
			{
				sb.AppendFormat("<{0:s} r=\"1\">",dt.TableName);
	
					DataRow dr=dt.Rows[0];
					sb.AppendFormat("<r1");
					for(int j=0; j< dt.Columns.Count;j++)
					{
						string val = dr[j].ToString();
						val = val.Replace("&","&amp;");
						val = val.Replace("\"","&quot;");
						val = val.Replace("<","&lt;"); 
						val = val.Replace(">","&gt;");
						sb.AppendFormat(" {0:s}=\"{1:s}\"",dt.Columns[j].ColumnName, val);
					}
				sb.AppendFormat("/>");
			}	
			else
			{
				sb.AppendFormat("<{0:s} r=\"0\">",dt.TableName);
			}
			sb.AppendFormat("</{0:s}>",dt.TableName  );
		}
		else
		{
			sb.AppendFormat("<{0:s} t=\"0\">",ods.DataSetName );	
		}
		sb.AppendFormat("</{0:s}>",ods.DataSetName);
		return sb.ToString();

	}

	~clsStoredProcedure()
	{
		Dispose();
	}	 

	/// <summary>
	/// Clears and drops the parameter list, after which parametros returns null; the finalizer also
	/// runs this.
	/// </summary>
	public void Dispose()
	{
		if( _parametros != null)
		{
			_parametros.Clear();
			_parametros = null;
		}
		_cnn = null;
		_nombre = null;
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Stores each value as ready SQL literal text, in the order added.
	/// </summary>
	public class clsParams : CollectionBase
	{
		public clsParams()
		{ }
		public void add(Object objeto)
		{
			// Null maps to NULL; any other object goes through ToString and becomes quoted text.
			if(objeto == null)
				add();
			else
				add(objeto.ToString());

		}
		public void add(string cadena)
		{
			if(cadena == null)
			{
				add();
				return;
			}
			// Embedded single quotes are doubled, so O'Brien becomes 'O''Brien'.
			List.Add(string.Format("'{0}'",cadena.Replace("'","''")));
		}

        public void add(Int64 numero)
		{
			List.Add(numero.ToString());
		}

		public void  add(DateTime fecha)
		{
			// Only the date part is kept, in the form 'yyyyMMdd'.
			List.Add(string.Format("'{0:yyyyMMdd}'",fecha));
		}
		public void add()
		{
			List.Add("NULL");
		}

		// Replaces the value at posicion, if it was added, with a mask, so traces do not show it.
		public void oculta(int posicion)
		{
			if(Count > posicion)
				List[posicion] = "'*****'";
		}

		public void add(double numero)
		{
			// en-US formatting keeps a period as the decimal separator whatever the current
			// culture.
			List.Add(numero.ToString(new CultureInfo("en-US")));
		}
		public void add(decimal numero)
		{
			List.Add(numero.ToString(new CultureInfo("en-US")));		 
		}


	}


}

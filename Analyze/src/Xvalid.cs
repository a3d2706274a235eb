using System;
using System.Xml; 
using System.Windows.Forms;
using System.Xml.Schema; 


namespace Analyze
{
	/// <summary>
	/// Validation state lives in static fields, so two validations running at once would overwrite
	/// each other's report and result.
	/// </summary>
	public class Xvalid
  {
		public static string mes = "\n\n";
		public static bool Success = true; // глобальна змінна для визначення успішності проходження процедури валідації	
		
		//обработчик событий, возникающих при проверке  
		public static void ValidationEventHandle(object sender, ValidationEventArgs args) 
		{  
			// Any schema warning or error marks the whole run as failed; the reader keeps going so
			// every error is collected into the report.
			Success = false;
			mes += "\tValidation error: " + args.Message + "\r\n";			// сообщение об ошибке
			// The exception carries the file name, line and column; without it only the message
			// text is reported.
			if(args.Exception != null)
			{
				mes += "Файл: " + args.Exception.SourceUri +				// имя файла с ошибкой
					", Рядок:" + args.Exception.LineNumber +				// строка ошибки
					", Колонка:" + args.Exception.LinePosition + "\r\n";      // колонка ошибки
			}
 		}
		//------------------------------------------------------
		public static  bool validTxt(string pathToFile, string pathToSchema, ref string messageres)
		{
			// очиска глобал переменных
			mes = "";

			XmlValidatingReader Reader = null;
			XmlTextReader txtReader = null;		

			//создание коллекции схем
			XmlSchemaCollection schemeCollection;
		
			// The report header holds the document path and the local time of the run.
			mes += pathToFile+ "\r\n" + DateTime.Now.ToString() + "\r\n";// заголовок
			try
			{				
				//созданиe коллекции схем
				schemeCollection = new XmlSchemaCollection();
				//добавление схемы в коллекцию
				//(1-е пространство имен, 2-й параметр - путь к схеме)
				using (XmlTextReader schemaReader = new XmlTextReader(pathToSchema))
					schemeCollection.Add("http://evlevia.org.ua/e_lib/XMLSchema", schemaReader);	
				// Reset before reading, because the handler only ever sets this to false and a
				// previous run may have left it so.
				Xvalid.Success = true;
				//проверка документа (чтение)				
				
				txtReader = new XmlTextReader(pathToFile);
				
				//создаем "проверяющий" XML-текст
				Reader = new XmlValidatingReader(txtReader);
				//добавление схемы (документа с описанием правил проверки) в Reader
				Reader.Schemas.Add(schemeCollection);
				
				//определение режима проверки - в данном случае проверяем по схеме
				Reader.ValidationType = ValidationType.Schema;	
			
				//подключение обработчика событий	
				try
				{
					//регистрация обработчика событий, возникающих при проверке
					Reader.ValidationEventHandler +=
						new ValidationEventHandler (ValidationEventHandle);
					//чтение и проверка документа 
					
					while (Reader.Read())
					{}
					
					if(Xvalid.Success)
						mes += "Validation finished successful";
					else
						mes += "Validation finished fail";
				} 
				catch (XmlException e)
				{
					// A malformed document stops reading at the first XmlException, so errors
					// after it are not reported.
					mes += "XmlException: " + e.Message;
					Xvalid.Success = false;
				}
				catch (Exception e)
				{
					mes += "Exception: " + e.ToString();
					Xvalid.Success = false;
				}
			}
			catch (Exception e)
			{
				// A failure while loading the schema or opening the file is shown in a message box
				// instead of the report.
				MessageBox.Show("Exception: " + e.ToString());
				Xvalid.Success = false;
			}
			finally
			{
				if (Reader != null)
					Reader.Close();
			}
			// The report is handed back even on failure, so the caller always receives at least
			// the header.
			messageres = mes;
			if(Xvalid.Success)
				return true;
			else
				return false;
		}
	}	
}

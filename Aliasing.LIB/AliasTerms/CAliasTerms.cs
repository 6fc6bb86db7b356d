/*
 * Holds the aliasing terms as an XML-serializable object graph rooted at an <aliasing> element,
 * with one collection each for messages, months, errors, permissions and question types. The
 * constructor gives every collection an empty instance, so the Add methods can be called straight
 * away. Each Add method hands its item to the matching collection's own add call. The collection
 * properties have setters so XmlSerializer can fill them when reading XML back in.
 */
using System;
using System.Xml.Serialization;
using Aliasing.LIB.AliasTerms.Collections;
using Aliasing.LIB.AliasTerms.Model;

namespace Aliasing.LIB.AliasTerms
{
	[XmlRoot("aliasing")]
	public class CAliasTerms
	{
		#region fields

		/// <summary>
		/// Set once in the constructor to local time. CreationDate has only a getter, so
		/// XmlSerializer neither writes nor restores it, and a deserialized instance gets the time
		/// it was constructed.
		/// </summary>
		private DateTime m_creationDate;
		private CMessageCollection m_messages;
		private CMonthCollection m_months;
		private CErrorCollection m_errors;
		private CPermissionCollection m_permissions;
		private CQuestionTypeCollection m_questionTypes;

		#endregion

		#region constructors

		public CAliasTerms()
		{
			m_creationDate = DateTime.Now;
			m_messages = new CMessageCollection();
			m_months = new CMonthCollection();
			m_errors = new CErrorCollection();
			m_permissions = new CPermissionCollection();
			m_questionTypes = new CQuestionTypeCollection();
		}

		#endregion

		#region publicProperties

		[XmlElement("messages")]
		public CMessageCollection Messages
		{
			get { return m_messages; }
			set { m_messages = value; }
		}

		[XmlElement("months")]
		public CMonthCollection Months
		{
			get { return m_months; }
			set { m_months = value; }
		}

		[XmlElement("errors")]
		public CErrorCollection Errors
		{
			get { return m_errors; }
			set { m_errors = value; }
		}

		[XmlElement("permissions")]
		public CPermissionCollection Permissions
		{
			get { return m_permissions; }
			set { m_permissions = value; }
		}

		[XmlElement("questiontypes")]
		public CQuestionTypeCollection QuestionTypes
		{
			get { return m_questionTypes; }
			set { m_questionTypes = value; }
		}

		public DateTime CreationDate
		{
			get { return m_creationDate; }
		}

		#endregion

		#region publicMethods

		public void AddMessage(CMessage message)
		{
			m_messages.AddMessage(message);
		}

		public void AddMonth(CMonth month)
		{
			m_months.AddMonth(month);
		}

		public void AddError(CError error)
		{
			m_errors.AddError(error);
		}

		public void AddPermission(CPermission permission)
		{
			m_permissions.AddPermission(permission);
		}

		public void AddQuestionType(CQuestionType questionType)
		{
			m_questionTypes.AddQuestionType(questionType);
		}

		#endregion
	}
}

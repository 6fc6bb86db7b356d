<?xml version="1.0" encoding="utf-8"?>
<!-- One line per candidate of the report data (reportdata/candidate). Labels are alias names. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://www.tallcomponents.com/schemas/tallpdf/v3">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/">
    <document>
      <section>
        <paragraph spacingafter="12"><surpass_fragment style="heading" aliased="true">Exam Summary</surpass_fragment></paragraph>
        <xsl:for-each select="//candidate">
          <paragraph>
            <surpass_fragment style="label"><xsl:value-of select="concat(candidateref, ' ', firstname, ' ', lastname)"/></surpass_fragment>
            <surpass_fragment><xsl:value-of select="concat(' - ', assessmentname, ': ', score, ' / ', outof, ' (', percentage, '%) ', grade)"/></surpass_fragment>
          </paragraph>
        </xsl:for-each>
      </section>
    </document>
  </xsl:template>
</xsl:stylesheet>

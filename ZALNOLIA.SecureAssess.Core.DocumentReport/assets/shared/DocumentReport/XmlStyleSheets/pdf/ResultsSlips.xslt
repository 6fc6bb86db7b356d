<?xml version="1.0" encoding="utf-8"?>
<!-- A results slip per candidate of the report data (reportdata/candidate), one per page. Labels are alias names. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://www.tallcomponents.com/schemas/tallpdf/v3">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/">
    <document>
      <xsl:for-each select="//candidate">
        <section>
          <paragraph spacingafter="12"><surpass_fragment style="heading" aliased="true">Results Slip</surpass_fragment></paragraph>
          <xsl:call-template name="field"><xsl:with-param name="label">Candidate</xsl:with-param><xsl:with-param name="value" select="concat(firstname, ' ', lastname)"/></xsl:call-template>
          <xsl:call-template name="field"><xsl:with-param name="label">Candidate Reference</xsl:with-param><xsl:with-param name="value" select="candidateref"/></xsl:call-template>
          <xsl:call-template name="field"><xsl:with-param name="label">Assessment</xsl:with-param><xsl:with-param name="value" select="concat(assessmentname, ' (', assessmentref, ')')"/></xsl:call-template>
          <xsl:call-template name="field"><xsl:with-param name="label">Keycode</xsl:with-param><xsl:with-param name="value" select="keycode"/></xsl:call-template>
          <xsl:call-template name="field"><xsl:with-param name="label">Centre</xsl:with-param><xsl:with-param name="value" select="concat(centrename, ' (', centreref, ')')"/></xsl:call-template>
          <xsl:call-template name="field"><xsl:with-param name="label">Date Completed</xsl:with-param><xsl:with-param name="value" select="datecomplete"/></xsl:call-template>
          <xsl:call-template name="field"><xsl:with-param name="label">Score</xsl:with-param><xsl:with-param name="value" select="concat(score, ' / ', outof, ' (', percentage, '%)')"/></xsl:call-template>
          <xsl:call-template name="field"><xsl:with-param name="label">Grade</xsl:with-param><xsl:with-param name="value" select="grade"/></xsl:call-template>
          <xsl:if test="passed != ''">
            <paragraph>
              <surpass_fragment style="label" aliased="true">Result</surpass_fragment>
              <surpass_fragment>: </surpass_fragment>
              <xsl:choose>
                <xsl:when test="passed = 'true' or passed = '1'"><surpass_fragment aliased="true">Pass</surpass_fragment></xsl:when>
                <xsl:otherwise><surpass_fragment aliased="true">Fail</surpass_fragment></xsl:otherwise>
              </xsl:choose>
            </paragraph>
          </xsl:if>
        </section>
      </xsl:for-each>
    </document>
  </xsl:template>

  <xsl:template name="field">
    <xsl:param name="label"/>
    <xsl:param name="value"/>
    <paragraph>
      <surpass_fragment style="label" aliased="true"><xsl:value-of select="$label"/></surpass_fragment>
      <surpass_fragment>: <xsl:value-of select="$value"/></surpass_fragment>
    </paragraph>
  </xsl:template>
</xsl:stylesheet>

<?xml version="1.0" encoding="utf-8"?>
<!-- The results of the report data broken down: how many candidates (reportdata/candidate), their average and passes,
     then one line per candidate and, where the aggregation counts them, the items marked. Labels are alias names. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://www.tallcomponents.com/schemas/tallpdf/v3">
  <xsl:output method="xml" indent="no"/>

  <xsl:template match="/">
    <xsl:variable name="candidates" select="//candidate"/>
    <document>
      <section>
        <paragraph spacingafter="12"><surpass_fragment style="heading" aliased="true">Exam Breakdown</surpass_fragment></paragraph>
        <xsl:call-template name="field"><xsl:with-param name="label">Candidates</xsl:with-param><xsl:with-param name="value" select="count($candidates)"/></xsl:call-template>
        <xsl:if test="$candidates">
          <xsl:call-template name="field"><xsl:with-param name="label">Average Percentage</xsl:with-param><xsl:with-param name="value" select="concat(round(sum($candidates/percentage) div count($candidates)), '%')"/></xsl:call-template>
        </xsl:if>
        <xsl:if test="$candidates/passed != ''">
          <xsl:call-template name="field"><xsl:with-param name="label">Passed</xsl:with-param><xsl:with-param name="value" select="count($candidates[passed = 'true' or passed = '1'])"/></xsl:call-template>
        </xsl:if>
        <xsl:for-each select="$candidates">
          <paragraph>
            <surpass_fragment style="label"><xsl:value-of select="concat(candidateref, ' ', firstname, ' ', lastname)"/></surpass_fragment>
            <surpass_fragment><xsl:value-of select="concat(' - ', keycode, ' ', assessmentname, ': ', score, ' / ', outof, ' (', percentage, '%) ', grade)"/></surpass_fragment>
          </paragraph>
        </xsl:for-each>
        <xsl:for-each select="//aggregation/items/item">
          <paragraph>
            <surpass_fragment style="label" aliased="true">Item</surpass_fragment>
            <surpass_fragment><xsl:value-of select="concat(' ', @id, ' (', @version, '): ', @marked, ' / ', //aggregation/reports)"/></surpass_fragment>
          </paragraph>
        </xsl:for-each>
      </section>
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
